/*
 * Exposes scene-assigned sprite arrays in six colors through a static Instance that Awake sets to
 * the most recently woken component.
 */
using UnityEngine;

public class RoomManager : MonoBehaviour {
    
    public static RoomManager Instance { get; private set; }
    
    public UnityEngine.Sprite[] texWhite;
    public UnityEngine.Sprite[] texBlack;
    public UnityEngine.Sprite[] texGold;
    public UnityEngine.Sprite[] texRed;
    public UnityEngine.Sprite[] texGreen;
    public UnityEngine.Sprite[] texViolet;
    
    void Awake() {
        Instance = this;
    }
}
