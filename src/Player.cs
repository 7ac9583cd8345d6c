using System.Collections;
using UnityEngine;

/// <summary>
/// The player's piece: walks the board tile by tile and reports the tile it lands on.
/// </summary>
public class Player : MonoBehaviour
{
    const float StepTime = 0.2f;

    public delegate void MovedHandler(UIRoom room);

    public UIRoom[] rooms;
    public int[] roomTypes;

    public static Player Instance { get; private set; }

    int position;
    event MovedHandler onMoved;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Index before Type: the Type setter reads the index.
        for (int i = 0; i < rooms.Length; i++)
        {
            rooms[i].Index = i;
            rooms[i].Type = roomTypes[i];
        }
    }

    public void AddOnMoved(MovedHandler handler)
    {
        onMoved += handler;
    }

    public void Move(int steps)
    {
        StartCoroutine(Walk(steps));
    }

    IEnumerator Walk(int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            yield return new WaitForSeconds(StepTime);
            position = (position + 1) % rooms.Length;
            rooms[position].Pass();
        }
        if (onMoved != null)
            onMoved(rooms[position]);
    }
}
