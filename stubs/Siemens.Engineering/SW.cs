// Plain stand-in for Siemens.Engineering.SW of TIA Portal's Openness API: a PLC's software, its
// blocks, block folders and external sources, held in memory. TIA Portal's SCL compiler isn't
// rebuilt: a source's blocks are found by their headers and keep the source's text.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Siemens.Engineering.Library.MasterCopies;
using Siemens.Engineering.SW.ExternalSources;
using Siemens.Engineering.SW.TechnologicalObjects;

namespace Siemens.Engineering.SW
{
    public abstract class Software : EngineeringObject
    {
        internal abstract void Write(StringBuilder text, int depth);
    }

    /// <summary>
    /// A new PLC's software holds the organization block "Main".
    /// </summary>
    public class PlcSoftware : Software
    {
        internal PlcSoftware(string name)
        {
            Name = name;
            BlockGroup.Blocks.Add("Main", "ORGANIZATION_BLOCK \"Main\"\nBEGIN\nEND_ORGANIZATION_BLOCK\n");
            ExternalSourceGroup = new PlcExternalSourceSystemGroup(this);
        }

        public PlcBlockGroup BlockGroup { get; } = new PlcBlockGroup();

        public PlcExternalSourceSystemGroup ExternalSourceGroup { get; }

        public TechnologicalObjectGroup TechnologicalObjectGroup { get; } = new TechnologicalObjectGroup();

        internal override void Write(StringBuilder text, int depth)
        {
            Line(text, depth, "PlcSoftware \"" + Name + "\"");
            BlockGroup.Write(text, depth + 1);
            foreach (var technologicalObject in TechnologicalObjectGroup.TechnologicalObjects)
                technologicalObject.Write(text, depth + 1);
        }
    }

    public class PlcBlockGroup : EngineeringObject
    {
        public PlcBlockComposition Blocks { get; } = new PlcBlockComposition();

        public PlcBlockGroupComposition Groups { get; } = new PlcBlockGroupComposition();

        internal void Write(StringBuilder text, int depth)
        {
            foreach (var block in Blocks)
            {
                Line(text, depth, "Block \"" + block.Name + "\"");
                foreach (var line in block.source.TrimEnd().Split('\n'))
                    Line(text, depth + 1, line.TrimEnd('\r'));
            }
            foreach (var group in Groups)
            {
                Line(text, depth, "Group \"" + group.Name + "\"");
                group.Write(text, depth + 1);
            }
        }
    }

    public class PlcBlockGroupComposition : Composition<PlcBlockGroup>
    {
        public PlcBlockGroup Create(string name)
        {
            return AddNew(new PlcBlockGroup { Name = name });
        }
    }

    public class PlcBlockComposition : Composition<PlcBlock>
    {
        /// <summary>
        /// Adds the block, replacing one of the same name.
        /// </summary>
        internal void Add(string name, string source)
        {
            Find(name)?.Delete();
            AddNew(new PlcBlock { Name = name, source = source, owner = this });
        }

        public PlcBlock CreateFrom(MasterCopy masterCopy)
        {
            return AddNew(new PlcBlock { Name = masterCopy.Name, source = "// copy of the master copy \"" + masterCopy.Name + "\"", owner = this });
        }
    }

    public class PlcBlock : EngineeringObject
    {
        internal string source;
        internal PlcBlockComposition owner;

        public void Delete()
        {
            owner.items.Remove(this);
        }
    }
}

namespace Siemens.Engineering.SW.ExternalSources
{
    public class PlcExternalSourceSystemGroup
    {
        internal PlcExternalSourceSystemGroup(PlcSoftware software)
        {
            ExternalSources = new PlcExternalSourceComposition(software);
        }

        public PlcExternalSourceComposition ExternalSources { get; }
    }

    public class PlcExternalSourceComposition : Composition<PlcExternalSource>
    {
        private readonly PlcSoftware software;

        internal PlcExternalSourceComposition(PlcSoftware software)
        {
            this.software = software;
        }

        /// <summary>
        /// Reads the file now; a source of the same name must not exist.
        /// </summary>
        public PlcExternalSource CreateFromFile(string name, string path)
        {
            return AddNew(new PlcExternalSource { Name = name, text = File.ReadAllText(path), owner = this, software = software });
        }
    }

    public class PlcExternalSource : EngineeringObject
    {
        private static readonly Regex blockHeader = new Regex("^[ \\t]*(TYPE|DATA_BLOCK|FUNCTION_BLOCK|FUNCTION|ORGANIZATION_BLOCK)[ \\t]+\"([^\"]+)\"", RegexOptions.Multiline);

        internal string text;
        internal PlcExternalSourceComposition owner;
        internal PlcSoftware software;

        /// <summary>
        /// Adds a block for each block the source declares, from its header to the next one,
        /// replacing a block of the same name.
        /// </summary>
        public void GenerateBlocksFromSource()
        {
            var headers = blockHeader.Matches(text);
            if (headers.Count == 0)
                throw new EngineeringException("The source '" + Name + "' declares no block");
            for (int i = 0; i < headers.Count; i++)
            {
                var end = i + 1 < headers.Count ? headers[i + 1].Index : text.Length;
                software.BlockGroup.Blocks.Add(headers[i].Groups[2].Value, text.Substring(headers[i].Index, end - headers[i].Index));
            }
        }

        public void Delete()
        {
            owner.items.Remove(this);
        }
    }
}
