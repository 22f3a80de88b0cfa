/*
 * Holds one map's settings as read from a Map XML element: scene, waves, win and loss conditions,
 * towers, drone counts, hazard tuning and intro prefabs. Create wraps this instance in a CMap for
 * a given mode, and CMap reads these values while it runs. Preload loads into the proto database
 * every entity, ability and tower the map names, ahead of play.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("Map")]
public class CMapProto : CProtoData
{
    /// <summary>
    /// Only these three lists are created here; UnlockMaps, MapFlags, TowerProtos and
    /// NewVehicleProtos come only from deserialization. HazardBounds defaults to 15 in X and 10 in
    /// Z with Y 0, and it scales random hazard destinations per axis.
    /// </summary>
    public CMapProto() : base()
    {
        Waves = new List<CRDSWave>();
        WinConditions = new List<CConditionProto>();
        LossConditions = new List<CConditionProto>();
        EndlessWaveParTime = 30f;
        HazardBounds = new Vector3(15f, 0f, 10f);
    }

    public string SceneName
    {
        get;
        set;
    }

    /// <summary>
    /// XmlElement makes each name a repeated UnlocksMap element directly under the root, with no
    /// wrapper element.
    /// </summary>
    [XmlElement("UnlocksMap")]
    public List<string> UnlockMaps
    {
        get;
        set;
    }

    public float WaveInterval
    {
        get;
        set;
    }

    public float RoadInclineSpeedModifier
    {
        get;
        set;
    }

    public float RoadInclineAngleThreshold
    {
        get;
        set;
    }

    public float RoadInclineAngleMax
    {
        get;
        set;
    }

    /// <summary>
    /// Serialized as a Waves element with one Wave child per entry; CMap plays them in list order.
    /// </summary>
    [XmlArrayItem("Wave")]
    public List<CRDSWave> Waves
    {
        get;
        set;
    }

    [XmlArrayItem("Condition")]
    public List<CConditionProto> WinConditions
    {
        get;
        set;
    }

    [XmlArrayItem("Condition")]
    public List<CConditionProto> LossConditions
    {
        get;
        set;
    }

    [XmlArrayItem("Flag")]
    public List<eMapFlag> MapFlags
    {
        get;
        set;
    }

    [XmlArrayItem("Tower")]
    public List<string> TowerProtos
    {
        get;
        set;
    }

    [XmlArrayItem("Vehicle")]
    public List<string> NewVehicleProtos
    {
        get;
        set;
    }

    public string MapVRPowerName
    {
        get;
        set;
    }

    public int MapDroneCount
    {
        get;
        set;
    }

    public int MapDroneCountDemo
    {
        get;
        set;
    }

    public int EndlessMapDroneCount
    {
        get;
        set;
    }

    public int EndlessMapDroneCountDemo
    {
        get;
        set;
    }


    public int EndlessRoundDroneReplenishCount
    {
        get;
        set;
    }

    public CCostCurrencyProto SocketUnlockCost
    {
        get;
        set;
    }

    public string HazardProto
    {
        get;
        set;
    }

    public int NumHazards
    {
        get;
        set;
    }

    public eHazardTargetType HazardTargetType
    {
        get;
        set;
    }

    public float HazardPickTargetChance
    {
        get;
        set;
    }

    public float HazardDelayAtTarget
    {
        get;
        set;
    }

    public string IntroPrefab
    {
        get;
        set;
    }

    public string IntroPrefabDemo
    {
        get;
        set;
    }

    public string EndlessIntroPrefab
    {
        get;
        set;
    }

    public string EndlessIntroPrefabDemo
    {
        get;
        set;
    }

    public string AmbientEntityProto
    {
        get;
        set;
    }

    public float EndlessWaveParTime
    {
        get;
        set;
    }

    public Vector3 HazardBounds
    {
        get;
        set;
    }

    public CMap Create(eMapMode mapMode)
    {
        return new CMap(this, mapMode);
    }

    public override string ToString()
    {
        return string.Format("map {0}, WinGame {1}", Name, MapFlags.Contains(eMapFlag.WinGame));
    }

    /// <summary>
    /// Preloads the entity protos from one read of each wave's Result, then each tower, the hazard,
    /// the VR power ability and the ambient entity.
    /// </summary>
    public override void Preload()
    {
        for (int i = 0; i < Waves.Count; ++i)
        {
            foreach (rds.IRDSObject entry in Waves[i].Result)
            {
                CRDSEntity currEntity = entry as CRDSEntity;
                CGame.GameDB.PreloadProtoData<CEntityProto>(currEntity.ProtoName);
            }
        }

        for (int i = 0; i < TowerProtos.Count; ++i)
        {
            CGame.GameDB.PreloadProtoData<CEntityProto>(TowerProtos[i]);
        }

        CGame.GameDB.PreloadProtoData<CEntityProto>(HazardProto);
        CGame.GameDB.PreloadProtoData<CAbilityProto>(MapVRPowerName);

        CGame.GameDB.PreloadProtoData<CEntityProto>(AmbientEntityProto);
    }
}
