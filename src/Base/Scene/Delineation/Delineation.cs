/*
 * Loads per-location text data from Unity Resources with XmlSerializer and turns it into the
 * action tables of scene objects. LoadList reads the shared list file. Load then reads the
 * location's actions and dialogs files, and the getters and SetDefault have no data to read until
 * it has run. SetDefault tags an object with derived attributes and fills its scenario list, first
 * by the object's own name and otherwise by its attributes, then adds item-to-object scenarios.
 * GetEndScenario builds a text that Scene stores for the next location.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Xml.Serialization;
using Assets.Project.Scripts.Base.Scene.Dialog;

namespace Base.Scene.Delineation
{
    public class Delineation
    {
        private readonly XmlSerializer xml = new XmlSerializer(typeof(XmlBundleText[]));
        private XmlBundleText[] nameBundle;
        private XmlBundleText[] objectBundle;
        /// <summary>
        /// Set by Load and null until Load succeeds. GetDefaultScenario, GetListStartScenarios,
        /// GetEndScenario and GetAfter30seconds dereference it without a check, so they need a
        /// successful Load first.
        /// </summary>
        private XmlActions xmlActions;
        private XmlDialogs xmlDialogs;
        private List<string> startedStable;

        /// <summary>
        /// A missing resource or bad XML is caught and logged with the path, and the bundles keep
        /// their old values. A file that parses but has no attributes element is logged and
        /// rejected the same way.
        /// </summary>
        public void LoadList(string pathToList)
        {
            try
            {
                TextAsset textAsset = (TextAsset)Resources.Load(pathToList);
                XmlSerializer listSerializer = new XmlSerializer(typeof(XmlList));
                XmlList list;
                using (TextReader textReader = new StringReader(textAsset.text))
                {
                    list = (XmlList)listSerializer.Deserialize(textReader);
                }
                if (null == list || null == list.attributes)
                {
                    Debug.LogErrorFormat("Invalid structure in file {0}", pathToList);
                    return;
                }
                nameBundle = list.nameBundle;
                objectBundle = list.objectBundle;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " in file " + pathToList);
            }
        }

        /// <summary>
        /// Expects two TextAssets, "&lt;path&gt;/actions" and "&lt;path&gt;/dialogs". Failures on
        /// the actions file are caught and logged. The dialogs file is read outside the try, so a
        /// missing or malformed dialogs file throws to the caller.
        /// </summary>
        public void Load(string pathToXml)
        {
            try
            {
                XmlSerializer actionsSerializer = new XmlSerializer(typeof(XmlActions));
                TextAsset textAsset = (TextAsset)Resources.Load(pathToXml + "/actions");
                using (TextReader textReader = new StringReader(textAsset.text))
                {
                    xmlActions = (XmlActions)actionsSerializer.Deserialize(textReader);

                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " in scenario " + pathToXml);
            }

            // dialogs
            XmlSerializer dialogsSerializer = new XmlSerializer(typeof(XmlDialogs));
            TextAsset dialogsAsset = (TextAsset)Resources.Load(pathToXml + "/dialogs");
            using (TextReader textReader = new StringReader(dialogsAsset.text))
            {
                xmlDialogs = (XmlDialogs)dialogsSerializer.Deserialize(textReader);
            }
        }

        public string GetDefaultScenario()
        {
            return xmlActions.defaultActions;
        }

        public List<string> GetListStartScenarios()
        {
            return xmlActions.start;
        }
        
        /// <summary>
        /// Order matters: the hero tags go in at indices 0 and 1 before the Men/Women check inserts
        /// "People" at index 1. A hero with [Men] ends up as Petka, People, Heroes, Men, Unlife.
        /// Each call inserts the tags again.
        /// </summary>
        public void SetDefault(SceneObjectActions obj, string name)
        {

            if (name == "petka")
            {
                obj.attributes.Insert(0, "Petka");
                obj.attributes.Insert(1, "Heroes");
            }
            if (name == "anka")
            {
                obj.attributes.Insert(0, "Anka");
                obj.attributes.Insert(1, "Heroes");
            }
            if (name == "vasly")
            {
                obj.attributes.Insert(0, "Vich");
                obj.attributes.Insert(1, "Heroes");
            }

            string menOrWomen = obj.attributes.Find(x => x == "Men" || x == "Women");
            if (menOrWomen != null)
            {
                obj.attributes.Insert(1, "People");
            }

            obj.attributes.Add("Unlife");

            XmlActions actionTable = xmlActions ?? new XmlActions();

           

            // Scenarios keyed by the object's own name win, and attribute-keyed default scenarios
            // are used only when no name entry added a line. Scenarios from toObjectString are
            // appended in either case.
            if (DataToActions(name, ref obj.scenarioString, actionTable.scenarioString))
            {
            }
            else
            {
                DataToActions(obj.attributes, ref obj.scenarioString, actionTable.defaultScenarios);
            }

            DataToActions(name, ref obj.scenarioString, actionTable.toObjectString);
        }

        /// <summary>
        /// Matches entries by name ignoring case and appends every line of every match. The action
        /// text is parsed into Action case-insensitively, so "TOCLICK" gives Action.toClick. dst is
        /// passed by ref, so a list created here replaces a null field on the caller's object. A
        /// line that does not parse is logged and skipped, and the result is true only if at least
        /// one line was added.
        /// </summary>
        private bool DataToActions(string name, ref List<SceneObjectActionScenario> dst, List<XmlObjectActions> src)
        {
            bool ifNameIsfind = false;
            foreach (var item in src)
            {
                if (string.Compare(item.name, name, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    continue;
                }
                if (dst == null)
                {
                    dst = new List<SceneObjectActionScenario>();
                }

                foreach (var line in item.scenario)
                {
                    try
                    {
                        dst.Add(new SceneObjectActionScenario { name = line.item, action = (Action)Enum.Parse(typeof(Action), line.action, true), scenario = line.scenario });
                        ifNameIsfind = true;
                    }
                    catch (ArgumentException ex)
                    {
                        Debug.LogErrorFormat("{0} {1} {2}", ex.Message, line.action, name);
                    }
                }
            }
            return ifNameIsfind;
        }

        /// <summary>
        /// This attribute variant matches with List.Contains, so it is case-sensitive, and the
        /// entries it adds carry no item name. Every src entry named after any of the attributes
        /// contributes its lines, in src order.
        /// </summary>
        private void DataToActions(List<string> names, ref List<SceneObjectActionScenario> dst, List<XmlObjectActions> src)
        {
            foreach (var item in src)
            {
                if (!names.Contains(item.name))
                {
                    continue;
                }

                if (dst == null)
                {
                    dst = new List<SceneObjectActionScenario>();
                }

                foreach (var line in item.scenario)
                {
                    try
                    {
                        dst.Add(new SceneObjectActionScenario { action = (Action)Enum.Parse(typeof(Action), line.action, true), scenario = line.scenario });
                    }
                    catch (ArgumentException ex)
                    {
                        Debug.LogErrorFormat("{0} {1}", ex.Message, line.action);
                    }
                }
            }
        }

        public List<DialogItems> GetDialogs()
        {
            return xmlDialogs.dialog;
        }

        /// <summary>
        /// Only lines of the second start scenario that split into exactly three parts with a hero
        /// name second are kept: "show [petka]" splits to "show", "petka", "" and is kept, while
        /// "[petka door]" gives four parts and is dropped. The end scenario follows with its CRLFs
        /// turned into spaces, then its lines starting with [focus, [wait or [orientate joined by
        /// commas. Fewer than two start scenarios give an empty string.
        /// </summary>
        public string GetEndScenario()
        {
            string scenario = "";
            if (xmlActions.start!= null && xmlActions.start.Count>=2)
            {
                foreach (var sc in xmlActions.start[1].Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = Regex.Split(sc, "(?:\\[|\\]|(?:\\s+))+");

                    if (parts.Length == 3 && (parts[1].ToLower() == "petka" || parts[1].ToLower() == "vasly" || parts[1].ToLower() == "anka"))
                    {
                        scenario = scenario + " \r\n" + sc;
                    }
                }
                var endLines = xmlActions.endScenario.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                var keptLines = endLines.Where(x => x.StartsWith("[focus") || x.StartsWith("[wait") || x.StartsWith("[orientate"));
                return scenario + "\r\n" + xmlActions.endScenario.Replace("\r\n", " ") + string.Join(",", keptLines.ToArray());

            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the after30sec text on a single line, with CRLFs replaced by spaces.
        /// </summary>
        public string GetAfter30seconds()
        {
            return xmlActions.after30sec.Replace("\r\n", " ");
        }
    }
}
