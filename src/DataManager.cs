/*
 * Keeps four static data tables. Reset creates all of them first, then initializes each from its
 * sheet name, so the fields stay null until Reset runs.
 */
using UnityEngine;

public class DataManager : SSingleton<DataManager> {
    public static ShopData Shop;
    public static MissionData Mission;
    public static BuildingData Building;
    public static TutorialData Tutorial;

    public static void Reset() {
        Shop = new ShopData();
        Mission = new MissionData();
        Building = new BuildingData();
        Tutorial = new TutorialData();

        Shop.Init("Shop");
        Mission.Init("Mission");
        Building.Init("Building");
        Tutorial.Init("Tutorial");
    }
}
