/*
 * XML data for an entity's ability list: each repeated Ability element becomes one spec, Create
 * builds the runtime element and Preload forwards to every spec.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class CAbilityElementProto : CElementProto
{
    public CAbilityElementProto()
    {
        Abilities = new List<CAbilitySpec>();
    }

    [XmlElement("Ability")]
    public List<CAbilitySpec> Abilities { get; set; }

    public override CElement Create(CEntity owner)
    {
        return new CAbilityElement(this, owner);
    }

    public override void Preload()
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            Abilities[i].Preload();
        }
    }
}
