/*
 * Describes the XML shape of a scene script for XmlSerializer. The root element "Root" holds
 * scene-level scenario strings, a list of scene objects and a list of dialogs. Each scene object
 * carries up to four names, many string lists whose entries serialize as <item> elements, and
 * nested lists of ToObject and ToAttributes entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Assets.Project.Scripts.Base.Quest;
using Assets.Project.Scripts.Base.Scene.Dialog;

namespace Base.Scene.Delineation
{
    /// <summary>
    /// A named group of strings; each string in toAction is written as an &lt;item&gt; element
    /// inside &lt;toAction&gt;.
    /// </summary>
    [Serializable]
    public class ToObject
    {

        public string name;
        [XmlArrayItem("item")]
        public List<string> toAction;
    }
    /// <summary>
    /// Same shape as ToObject, with its strings kept under &lt;toAttribute&gt;.
    /// </summary>
    [Serializable]
    public class ToAttributes
    {

        public string name;
        [XmlArrayItem("item")]
        public List<string> toAttribute;
    }

    /// <summary>
    /// One scene object's entry, read from under &lt;ObjectsScene&gt;. Every list is a public
    /// field, so XmlSerializer maps each one to an element with the field's name.
    /// </summary>
    [Serializable]
    public class DelineationObject
    {
        public string name;
        public string name2;
        public string name3;
        public string name4;

        [XmlArrayItem("item")]
        public List<string> toClick;

        [XmlArrayItem("item")]
        public List<string> scenarioInHand;

        [XmlArrayItem("item")]
        public List<string> toCut;
        [XmlArrayItem("item")]
        public List<string> toWatch;
        [XmlArrayItem("item")]
        public List<string> toSpeak;
        [XmlArrayItem("item")]
        public List<string> toUse;
        [XmlArrayItem("item")]
        public List<string> toTake;
        [XmlArrayItem("item")]
        public List<string> toWalk;
        [XmlArrayItem("item")]
        public List<string> toGive;

        [XmlArrayItem("item")]
        public List<string> toWatchP;
        [XmlArrayItem("item")]
        public List<string> toSpeakP;
        [XmlArrayItem("item")]
        public List<string> toUseP;
        [XmlArrayItem("item")]
        public List<string> toTakeP;
        [XmlArrayItem("item")]
        public List<string> toWalkP;
        [XmlArrayItem("item")]
        public List<string> toGiveP;

        [XmlArrayItem("item")]
        public List<string> toWatchV;
        [XmlArrayItem("item")]
        public List<string> toSpeakV;
        [XmlArrayItem("item")]
        public List<string> toUseV;
        [XmlArrayItem("item")]
        public List<string> toTakeV;
        [XmlArrayItem("item")]
        public List<string> toWalkV;
        [XmlArrayItem("item")]
        public List<string> toGiveV;

        [XmlArrayItem("item")]
        public List<string> toWatchA;
        [XmlArrayItem("item")]
        public List<string> toSpeakA;
        [XmlArrayItem("item")]
        public List<string> toUseA;
        [XmlArrayItem("item")]
        public List<string> toTakeA;
        [XmlArrayItem("item")]
        public List<string> toWalkA;
        [XmlArrayItem("item")]
        public List<string> toGiveA;
        [XmlArrayItem("item")]
        public List<string> defaultScenarios;


        [XmlArrayItem("item")]
        public List<string> toVasly;

        /// <summary>
        /// These two nested lists have no XmlArrayItem, so their entries use the type names and
        /// appear as &lt;ToObject&gt; and &lt;ToAttributes&gt; elements.
        /// </summary>
        public List<ToObject> toObjects;
        public List<ToAttributes> toAttributes;
        [XmlArrayItem("item")]
        public List<string> Attributes;
    }

    /// <summary>
    /// XmlRoot renames the document's root element to "Root".
    /// </summary>
    [Serializable, XmlRoot("Root")]
    public class DelineationObjects
    {
        [XmlArrayItem("DefaultScenario")]
        public string DefaultScenario;

        [XmlArrayItem("EndScenario")]
        public string EndScenario;

        [XmlArrayItem("After30seconds")]
        public string After30seconds;

        /// <summary>
        /// StartScenario is a list of &lt;item&gt; strings, unlike the three single-string scenario
        /// fields above.
        /// </summary>
        [XmlArray("StartScenario"),XmlArrayItem("item")]
        public List<string> StartScenario;


        /// <summary>
        /// Scene objects sit under &lt;ObjectsScene&gt;, and dialogs sit under &lt;Dialogs&gt; as
        /// DialogItem entries.
        /// </summary>
        [XmlArray("ObjectsScene")]
        public List<DelineationObject> objects;
        [XmlArray("Dialogs")]
        public List<DialogItem> DialogItems;
    }
}
