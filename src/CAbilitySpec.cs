/*
 * Names an ability through its XML element text; Preload finds that ability proto and preloads it,
 * skipping names the database does not hold.
 */
using System;

[Serializable]
public class CAbilitySpec : CProtoData
{
    public CAbilitySpec() { }

    [System.Xml.Serialization.XmlText]
    public string AbilityName { get; set; }
    [System.Xml.Serialization.XmlAttribute]
    public bool CreateOnTarget { get; set; }

    public override void Preload()
    {
        CAbilityProto proto = CGame.GameDB.GetProto<CAbilityProto>(AbilityName);
        if (proto != null)
        {
            proto.Preload();
        }

        base.Preload();
    }
}
