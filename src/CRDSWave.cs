/*
 * Holds one wave's spawn settings, read from XML attributes on a serializable table row.
 */
using System;

[Serializable]
public class CRDSWave : CRDSSerializableTable
{
    [System.Xml.Serialization.XmlAttribute]
    public float SpawnDelay;
    [System.Xml.Serialization.XmlAttribute]
    public int SpawnCategory;
    [System.Xml.Serialization.XmlAttribute]
    public int GoalCategory;
    [System.Xml.Serialization.XmlAttribute]
    public bool Boss;
    [System.Xml.Serialization.XmlAttribute]
    public float SpawnInterval = 0.5f;
    [System.Xml.Serialization.XmlAttribute]
    public eRoadLane RoadLane = eRoadLane.Right;
    [System.Xml.Serialization.XmlAttribute]
    public eEntityMoveType MoveType = eEntityMoveType.Land;
}
