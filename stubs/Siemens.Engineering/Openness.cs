// Stand-in for the TIA Portal Openness API (Siemens.Engineering), which ships only with TIA Portal.
// It holds only the members the program calls. Projects.Open reads the chosen file as a small XML
// description of a project (see stubs/Sample.ap17); PlcBlock.Export writes a block as an XML export
// document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.SW;
using Siemens.Engineering.SW.Blocks;
using Siemens.Engineering.SW.Tags;

namespace Siemens.Engineering
{
    public enum TiaPortalMode { WithoutUserInterface, WithUserInterface }

    /// <summary>
    /// Only None is defined here; the real ExportOptions also has WithDefaults and WithReadOnly.
    /// </summary>
    public enum ExportOptions { None }

    public class TiaPortal
    {
        /// <summary>
        /// The mode is ignored and nothing is started here, while the real constructor launches a
        /// TIA Portal process.
        /// </summary>
        public TiaPortal(TiaPortalMode mode) { }

        public ProjectComposition Projects { get; } = new ProjectComposition();
    }

    public class ProjectComposition
    {
        /// <summary>A missing or malformed file throws.</summary>
        public Project Open(FileInfo path)
        {
            XElement root = XDocument.Load(path.FullName).Root;
            if (root.Name != "Project")
                throw new InvalidDataException("Not a project file: " + path.Name);
            return new Project(root);
        }
    }

    public class Project
    {
        private readonly List<Device> devices;
        private readonly List<DeviceUserGroup> groups;
        private bool closed;

        internal Project(XElement source)
        {
            devices = source.Elements("Device").Select(d => new Device(d)).ToList();
            groups = source.Elements("DeviceUserGroup").Select(g => new DeviceUserGroup(g)).ToList();
        }

        public IEnumerable<Device> Devices => WhileOpen(devices);

        public IEnumerable<DeviceUserGroup> DeviceGroups => WhileOpen(groups);

        public void Close() => closed = true;

        private IEnumerable<T> WhileOpen<T>(IEnumerable<T> items)
        {
            if (closed) throw new ObjectDisposedException(nameof(Project), "The project is closed.");
            return items;
        }
    }

    /// <summary>
    /// Items carry text only, with no Language, and a null or empty text gives an empty Items list;
    /// real MultilingualTextItem entries also have a Language.
    /// </summary>
    public class MultilingualText
    {
        internal MultilingualText(string text)
        {
            if (!string.IsNullOrEmpty(text)) Items.Add(new MultilingualTextItem { Text = text });
        }

        public List<MultilingualTextItem> Items { get; } = new List<MultilingualTextItem>();
    }

    public class MultilingualTextItem
    {
        public string Text { get; internal set; }
    }
}

namespace Siemens.Engineering.HW
{
    public class Device
    {
        internal Device(XElement source)
        {
            Name = (string)source.Attribute("Name");
            DeviceItems = source.Elements("DeviceItem").Select(i => new DeviceItem(i)).ToList();
        }

        public string Name { get; }

        public List<DeviceItem> DeviceItems { get; }
    }

    /// <summary>
    /// This item holds no nested DeviceItems, unlike the real DeviceItem, so PLC software here sits
    /// directly on an item of the device.
    /// </summary>
    public class DeviceItem
    {
        private readonly PlcSoftware software;

        internal DeviceItem(XElement source)
        {
            XElement plc = source.Element("PlcSoftware");
            if (plc != null) software = new PlcSoftware(plc);
        }

        /// <summary>Only an item that holds PLC software offers a SoftwareContainer.</summary>
        public T GetService<T>() where T : class
        {
            // Any T other than SoftwareContainer gives null here, even for an item with software,
            // while the real GetService also offers other services.
            return software == null ? null : new SoftwareContainer(software) as T;
        }
    }

    public class DeviceUserGroup
    {
        internal DeviceUserGroup(XElement source)
        {
            Groups = source.Elements("DeviceUserGroup").Select(g => new DeviceUserGroup(g)).ToList();
            Devices = source.Elements("Device").Select(d => new Device(d)).ToList();
        }

        public List<DeviceUserGroup> Groups { get; }

        public List<Device> Devices { get; }
    }
}

namespace Siemens.Engineering.HW.Features
{
    public class SoftwareContainer
    {
        internal SoftwareContainer(object software) { Software = software; }

        /// <summary>
        /// Typed object here, while the real property is typed Software, so callers cast it to
        /// PlcSoftware in both cases.
        /// </summary>
        public object Software { get; }
    }
}

namespace Siemens.Engineering.SW
{
    public class PlcSoftware
    {
        internal PlcSoftware(XElement source)
        {
            TagTableGroup = new PlcTagTableGroup(source.Elements("PlcTagTable").Select(t => new PlcTagTable(t)));
            BlockGroup = new PlcBlockGroup(source);
        }

        public PlcTagTableGroup TagTableGroup { get; }

        public PlcBlockGroup BlockGroup { get; }
    }
}

namespace Siemens.Engineering.SW.Tags
{
    public class PlcTagTableGroup
    {
        internal PlcTagTableGroup(IEnumerable<PlcTagTable> tables) { TagTables = tables.ToList(); }

        public List<PlcTagTable> TagTables { get; }
    }

    public class PlcTagTable
    {
        internal PlcTagTable(XElement source)
        {
            Name = (string)source.Attribute("Name");
            Tags = source.Elements("PlcTag").Select(t => new PlcTag(t)).ToList();
        }

        public string Name { get; }

        public List<PlcTag> Tags { get; }
    }

    public class PlcTag
    {
        internal PlcTag(XElement source)
        {
            Name = (string)source.Attribute("Name");
            DataTypeName = (string)source.Attribute("DataTypeName");
            LogicalAddress = (string)source.Attribute("LogicalAddress");
            Comment = new MultilingualText((string)source.Attribute("Comment"));
        }

        public string Name { get; }

        public string DataTypeName { get; }

        public string LogicalAddress { get; }

        public MultilingualText Comment { get; }
    }
}

namespace Siemens.Engineering.SW.Blocks
{
    public class PlcBlockGroup
    {
        internal PlcBlockGroup(XElement source)
        {
            Blocks = source.Elements().Select(PlcBlock.Create).Where(b => b != null).ToList();
            Groups = source.Elements("PlcBlockUserGroup").Select(g => new PlcBlockUserGroup(g)).ToList();
        }

        public List<PlcBlock> Blocks { get; }

        public List<PlcBlockUserGroup> Groups { get; }
    }

    /// <summary>A block folder made by the user; folders can hold further folders.</summary>
    public class PlcBlockUserGroup : PlcBlockGroup
    {
        internal PlcBlockUserGroup(XElement source) : base(source) { }
    }

    public abstract class PlcBlock
    {
        private XElement source;

        public string Name => (string)source.Attribute("Name");

        public int Number => (int)source.Attribute("Number");

        public string ProgrammingLanguage => (string)source.Attribute("ProgrammingLanguage");

        public string Title => (string)source.Attribute("Title");

        public MultilingualText Comment => new MultilingualText((string)source.Attribute("Comment"));

        /// <summary>
        /// Makes the block that an element of the project description names (GlobalDB, OB, ...);
        /// other elements give null.
        /// </summary>
        internal static PlcBlock Create(XElement source)
        {
            PlcBlock block;
            switch (source.Name.LocalName)
            {
                case nameof(GlobalDB): block = new GlobalDB(); break;
                case nameof(InstanceDB): block = new InstanceDB(); break;
                case nameof(ArrayDB): block = new ArrayDB(); break;
                case nameof(OB): block = new OB(); break;
                case nameof(FB): block = new FB(); break;
                case nameof(FC): block = new FC(); break;
                default: return null;
            }
            block.source = source;
            return block;
        }

        private static readonly XNamespace ns = "urn:openness-stand-in:interface";

        /// <summary>
        /// Writes the block as an export document: its attributes (Name, Number, MemoryLayout, ...)
        /// as elements in no namespace, and its members, with a struct's members inside it, in the
        /// interface namespace. Like the host, it refuses to replace a file that already exists.
        /// </summary>
        public void Export(FileInfo path, ExportOptions options)
        {
            if (path.Exists) throw new IOException("The file already exists: " + path.FullName);
            new XDocument(
                new XElement("Document",
                    new XElement("SW.Blocks." + GetType().Name,
                        new XElement("AttributeList",
                            source.Attributes().Select(a => new XElement(a.Name.LocalName, a.Value)),
                            new XElement("Interface",
                                new XElement(ns + "Sections",
                                    new XElement(ns + "Section", new XAttribute("Name", "Static"),
                                        source.Elements("Member").Select(ExportMember))))))))
                .Save(path.FullName);
        }

        private static XElement ExportMember(XElement member) =>
            new XElement(ns + "Member", member.Attributes(), member.Elements("Member").Select(ExportMember));
    }

    public class GlobalDB : PlcBlock { }

    public class InstanceDB : PlcBlock { }

    public class ArrayDB : PlcBlock { }

    public class OB : PlcBlock { }

    public class FB : PlcBlock { }

    public class FC : PlcBlock { }
}
