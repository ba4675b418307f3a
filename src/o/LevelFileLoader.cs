/*
 * Reads and writes levels as XML: a Level root whose attributes hold the ScoreTier info, and one
 * Node element per child of the level node with its name, transform, model and optional trigger.
 * Load and LoadInfo both go through Open, which checks that the file exists and has a Level root.
 * They also both use ReadInfo, which rebuilds the ScoreTier and keeps only its Name, the file
 * path. Save writes the attributes that Load reads, with numbers in round-trip "R" form and the
 * invariant culture. It writes them in the order of the level's children, and Load recreates them
 * in file order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Elder.Core.Entities;
using Elder.Core.Helper;
using Elder.Core.SceneGraph;
using HiZenlafen.Physic;
using HiZenlafen.Serializer;
using App.Collision;
using Screens;

namespace o
{
    /// <summary>
    /// Reads and writes level files: plain XML whose root holds the level info and whose elements
    /// are the child nodes of the level node, each with its model and, where it has one, its
    /// trigger.
    /// </summary>
    internal static class LevelFileLoader
    {
        /// <summary>
        /// Called for each entity the loader makes, with its model asset and its world matrix.
        /// </summary>
        public delegate void EntityCallback(string assetName, EntityBase entity, Matrix transform);

        /// <summary>
        /// The file of the campaign level number (from 1), shipped in Content/Levels.
        /// </summary>
        public static string GetCampaignLevel(int number)
        {
            // Level 3, for example, is BaseDirectory/Content/Levels/3.xml; the invariant culture
            // keeps the digits plain.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Levels", number.ToString(CultureInfo.InvariantCulture) + ".xml");
        }

        /// <summary>
        /// Reads the level info of the file info.Name into info.
        /// </summary>
        public static SerializationResult LoadInfo(ref ScoreTier info)
        {
            XmlElement root;
            SerializationResult result = Open(info.Name, out root);
            // Only an Ok result reads the info, so on any other result info is left as it was.
            if (result == SerializationResult.Ok)
            {
                ReadInfo(root, ref info);
            }
            return result;
        }

        /// <summary>
        /// Reads the file info.Name: its level info into info, one child node of level per
        /// element. With a content manager the models are loaded at once, for a level whose scene
        /// has loaded its content already.
        /// </summary>
        public static SerializationResult Load(SceneNode level, ref ScoreTier info, EntityCallback onEntity, ContentManager contentManager)
        {
            XmlElement root;
            SerializationResult result = Open(info.Name, out root);
            // A failed Open returns before any child is created, so the level is not changed.
            if (result != SerializationResult.Ok)
            {
                return result;
            }
            ReadInfo(root, ref info);
            // Only direct children named Node are read; other elements are ignored.
            foreach (XmlElement element in root.SelectNodes("Node"))
            {
                SceneNode node = level.CreateChild<SceneNode>(element.GetAttribute("Name"));
                // Position and Scale are three space-separated numbers; Orientation is four, in x
                // y z w order.
                node.LocalPosition = StringUtils.ToVector3(element.GetAttribute("Position"), ' ');
                node.LocalOrientation = ToQuaternion(element.GetAttribute("Orientation"));
                node.LocalScale = StringUtils.ToVector3(element.GetAttribute("Scale"), ' ');
                // Nodes without Model stay empty, and no trigger is read for them even when the
                // element has one.
                if (!element.HasAttribute("Model"))
                {
                    continue;
                }
                ModelEntity entity = new ModelEntity();
                entity.AssetName = element.GetAttribute("Model");
                node.AddEntity(entity);
                if (element.HasAttribute("Trigger"))
                {
                    // The trigger is kept in the entity's Tag, where Save finds it again. It gets
                    // the entity's local matrix combined with the node's world matrix.
                    entity.Tag = CreateTrigger(element, entity.Local * node.World);
                }
                if (contentManager != null)
                {
                    entity.LoadContent(contentManager, null, level.Owner.RenderQueue);
                }
                if (onEntity != null)
                {
                    // The callback gets the node's world matrix, not the combined matrix given to
                    // the trigger.
                    onEntity(entity.AssetName, entity, node.World);
                }
            }
            return SerializationResult.Ok;
        }

        /// <summary>
        /// Writes the level info and the child nodes of level to the file info.Name.
        /// </summary>
        public static void Save(SceneNode level, ref ScoreTier info)
        {
            // The whole document is built in memory and written once at the end, replacing any
            // existing file.
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Level");
            document.AppendChild(root);
            root.SetAttribute("Title", info.Title);
            root.SetAttribute("Category", info.Category);
            root.SetAttribute("Owner", info.Owner);
            root.SetAttribute("Summary", info.Summary);
            // Weight uses "R" and the invariant culture so the double.Parse in ReadInfo reads back
            // the same value.
            root.SetAttribute("Weight", info.Weight.ToString("R", CultureInfo.InvariantCulture));
            root.SetAttribute("Notes", info.Notes);
            root.SetAttribute("Link", info.Link);
            for (int i = 0; i < level.ChildCount; i++)
            {
                SceneNode node = level.Children[i];
                XmlElement element = document.CreateElement("Node");
                element.SetAttribute("Name", node.Name);
                element.SetAttribute("Position", ToString(node.LocalPosition.X, node.LocalPosition.Y, node.LocalPosition.Z));
                element.SetAttribute("Orientation", ToString(node.LocalOrientation.X, node.LocalOrientation.Y, node.LocalOrientation.Z, node.LocalOrientation.W));
                element.SetAttribute("Scale", ToString(node.LocalScale.X, node.LocalScale.Y, node.LocalScale.Z));
                for (int j = 0; j < node.EntityCount; j++)
                {
                    // Entities other than ModelEntity are not written.
                    ModelEntity entity = node.Entities[j] as ModelEntity;
                    if (entity == null)
                    {
                        continue;
                    }
                    element.SetAttribute("Model", entity.AssetName);
                    TriggerEntity trigger = entity.Tag as TriggerEntity;
                    if (trigger != null)
                    {
                        // The enum name is written so CreateTrigger can parse it back with
                        // Enum.Parse.
                        element.SetAttribute("Trigger", trigger.Type.ToString());
                        string[] values = new string[trigger.GetValues().Length];
                        for (int k = 0; k < values.Length; k++)
                        {
                            Vector3 value = trigger.GetValues()[k];
                            values[k] = ToString(value.X, value.Y, value.Z);
                        }
                        // Vectors are joined by ';' and their components by spaces, as in "0 1 2;3
                        // 4 5", the form CreateTrigger splits.
                        element.SetAttribute("Values", string.Join(";", values));
                        if (trigger is Pickup)
                        {
                            // Rank is written only for Pickup, the type Load builds for TimeGate,
                            // and Load reads it back for that type.
                            element.SetAttribute("Rank", ((Pickup)trigger).GetRank().ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
                root.AppendChild(element);
            }
            document.Save(info.Name);
        }

        private static void ReadInfo(XmlElement root, ref ScoreTier info)
        {
            string name = info.Name;
            // Only Name survives. A missing or non-numeric Weight makes double.Parse throw
            // FormatException.
            info = new ScoreTier(name, root.GetAttribute("Title"), root.GetAttribute("Category"), root.GetAttribute("Owner"),
                root.GetAttribute("Summary"), root.GetAttribute("Link"), double.Parse(root.GetAttribute("Weight"), CultureInfo.InvariantCulture));
            // Notes is set after construction, as the constructor takes no notes.
            info.Notes = root.GetAttribute("Notes");
        }

        /// <summary>
        /// NotFound without the file, InvalidSignature when it is no level file.
        /// </summary>
        private static SerializationResult Open(string fileName, out XmlElement root)
        {
            root = null;
            // File.Exists also returns false for a null or invalid path, which gives NotFound as
            // well.
            if (!File.Exists(fileName))
            {
                return SerializationResult.NotFound;
            }
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(fileName);
            }
            catch (XmlException)
            {
                // Only XML syntax errors become InvalidSignature; I/O errors from Load reach the
                // caller.
                return SerializationResult.InvalidSignature;
            }
            root = document.DocumentElement;
            // The root name is compared case-sensitively.
            return root.Name == "Level" ? SerializationResult.Ok : SerializationResult.InvalidSignature;
        }

        /// <summary>
        /// The trigger the element names, from its values; the type names are those of TriggerType.
        /// </summary>
        private static TriggerEntity CreateTrigger(XmlElement element, Matrix world)
        {
            // Empty entries are kept, so the vector count is the number of ';' plus one. Box reads
            // two vectors and the other types three; fewer throw IndexOutOfRangeException.
            string[] text = element.GetAttribute("Values").Split(';');
            Vector3[] v = new Vector3[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                v[i] = StringUtils.ToVector3(text[i], ' ');
            }
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name
            // TriggerType lacks. A parsed type without its own case becomes a GravitronTrigger.
            switch ((TriggerType)Enum.Parse(typeof(TriggerType), element.GetAttribute("Trigger")))
            {
                case TriggerType.Start:
                    return new StartTrigger(v[0], v[1], v[2], world);
                case TriggerType.Finish:
                    return new FinishTrigger(v[0], v[1], v[2], world);
                case TriggerType.TimeGate:
                    return new Pickup(v[0], v[1], v[2], world, StringUtils.ToInt32(element.GetAttribute("Rank")));
                case TriggerType.Box:
                    return new ZoneTrigger(v[0], v[1], world);
                case TriggerType.Speed:
                    return new SpeedTrigger(v[0], v[1], v[2], world);
                case TriggerType.Gravity:
                    return new GravityTrigger(v[0], v[1], v[2], world);
                default:
                    return new GravitronTrigger(v[0], v[1], v[2], world);
            }
        }

        private static Quaternion ToQuaternion(string value)
        {
            string[] parts = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Fewer than four numbers throw IndexOutOfRangeException.
            return new Quaternion(StringUtils.ToFloat(parts[0]), StringUtils.ToFloat(parts[1]), StringUtils.ToFloat(parts[2]), StringUtils.ToFloat(parts[3]));
        }

        private static string ToString(params float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // "R" keeps enough digits to read back the same float, and the invariant culture
                // writes '.' as the decimal point, so (1, 2.5, -3) becomes "1 2.5 -3".
                parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            }
            return string.Join(" ", parts);
        }
    }
}
