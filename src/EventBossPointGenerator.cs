/*
 * Keeps a pool of EventPoint objects loaded from the "EventPoint" resource; Start creates them
 * hidden, one per configured event point, and the other methods index into that pool, so Start
 * must run first. StartGenerate shows each point that is not already visible, placing it at a
 * random spot inside one of two circles and passing its index. StopGenerate hides every point in
 * the pool.
 */
using System;
using UnityEngine;

public class EventBossPointGenerator : MonoBehaviour
{
    private EventPoint[] points;
    /// <summary>
    /// These are circle centres, and entry i is used with radiusList[i], so the two arrays must
    /// stay the same length.
    /// </summary>
    private Vector2[] pointList = { new Vector2(0, 2.46f), new Vector2(0, 0.88f)};
    private float[] radiusList = { 0.95f, 1.04f};

    void Start()
    {
        points = new EventPoint[(int)SingletonScriptableObject<GameConfig>.Instance.eventPointAmount];
        for (int i = 0; i < (int)SingletonScriptableObject<GameConfig>.Instance.eventPointAmount; i++)
        {
            var eventPoint = Instantiate(Resources.Load<GameObject>("EventPoint"));
            points[i] = eventPoint.GetComponent<EventPoint>();
            points[i].Hide();
        }
    }

    public void StartGenerate()
    {
        for (int i = 0; i < (int)SingletonScriptableObject<GameConfig>.Instance.eventPointAmount; i++)
        {
            GenerateWeakPoint(i);
        }
        
    }

    public void StopGenerate()
    {
        for (int i = 0; i < (int)SingletonScriptableObject<GameConfig>.Instance.eventPointAmount; i++)
        {
            HideWeakPoint(i);
        }
    }

    public void GenerateWeakPoint(int index)
    {
        if (points[index].IsShow)
        {
            return;
        }

        points[index].Show(GetPosition(), Vector3.one * 0.8f, SingletonResources<DataCenter>.Instance.BossTime, 2.3f, index, true);
    }

    public void HideWeakPoint(int index)
    {
        points[index].Hide();
    }

    private Vector3 GetPosition()
    {
        int index = UnityEngine.Random.Range(0, pointList.Length);
        var position = UnityEngine.Random.insideUnitCircle * radiusList[index] + pointList[index];
        return position;
    }
}
