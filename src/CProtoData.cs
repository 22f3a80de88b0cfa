/*
 * Base for every named piece of game data read through XML serialization. It holds the name and
 * the display texts, plus the folder, file and ID, which are marked XmlIgnore so they are neither
 * read from nor written to the XML. Preload does nothing here and is overridden by data that needs
 * resources loaded early.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public abstract class CProtoData : IPreloadable
{
    public CProtoData()
    {
        
    }

    public string Name                      { get; set; }
    public string DisplayName               { get; set; }
    public string ShortDisplayName          { get; set; }
    public string Description               { get; set; }

    [XmlIgnore]
    public string Folder                    { get; set; }
    [XmlIgnore]
    public string FileName                  { get; set; }           //Which file was I loaded from?
    [XmlIgnore]
    public int ID                           { get; set; }

    public string GetDisplayName()
    {
        // With no display name, the internal name is shown in angle brackets; for example, Name
        // "Foo" gives "<Foo>".
        if (String.IsNullOrEmpty(DisplayName))
        {
            return String.Format("<{0}>", Name);
        }

        return DisplayName;
    }

    public override string ToString()
    {
        if (String.IsNullOrEmpty(DisplayName))
        {
            return Name;
        }

        // For example, Name "Foo" with DisplayName "Bar" gives "Foo (Bar)".
        return Name + " (" + DisplayName + ")";
    }

    public virtual void Preload()
    {

    }
}
