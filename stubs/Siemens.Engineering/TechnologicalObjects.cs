// Plain stand-in for Siemens.Engineering.SW.TechnologicalObjects (and .Motion) of TIA Portal's
// Openness API: technology objects with their parameters, drive connection and master values,
// held in memory. A parameter is made the first time it is looked up.
using System;
using System.Text;
using Siemens.Engineering.HW;
using Siemens.Engineering.SW.TechnologicalObjects.Motion;

namespace Siemens.Engineering.SW.TechnologicalObjects
{
    public class TechnologicalObjectGroup
    {
        public TechnologicalInstanceDBComposition TechnologicalObjects { get; } = new TechnologicalInstanceDBComposition();
    }

    public class TechnologicalInstanceDBComposition : Composition<TechnologicalInstanceDB>
    {
        public TechnologicalInstanceDB Create(string name, string type, Version version)
        {
            if (type == null || !type.StartsWith("TO_"))
                throw new EngineeringException("'" + type + "' is not a technology object type");
            return AddNew(new TechnologicalInstanceDB(name, type, version));
        }
    }

    /// <summary>
    /// Every axis offers its hardware connection; a synchronous axis also its master values.
    /// </summary>
    public class TechnologicalInstanceDB : EngineeringObject
    {
        private readonly Version version;

        internal TechnologicalInstanceDB(string name, string type, Version version)
        {
            Name = name;
            OfSystemLibElement = type;
            this.version = version;
            services[typeof(AxisHardwareConnectionProvider)] = new AxisHardwareConnectionProvider();
            if (type == "TO_SynchronousAxis")
                services[typeof(SynchronousAxisMasterValues)] = new SynchronousAxisMasterValues();
        }

        public string OfSystemLibElement { get; }

        public TechnologicalParameterComposition Parameters { get; } = new TechnologicalParameterComposition();

        internal void Write(StringBuilder text, int depth)
        {
            Line(text, depth, "TechnologicalObject \"" + Name + "\" " + OfSystemLibElement + " V" + version);
            foreach (var parameter in Parameters)
                Line(text, depth + 1, "Parameter " + parameter.Name + "=" + parameter.Value);
            var actor = GetService<AxisHardwareConnectionProvider>().ActorInterface.connection;
            if (actor != null)
                Line(text, depth + 1, "Actor -> \"" + actor.Path + "\"");
            var masterValues = GetService<SynchronousAxisMasterValues>();
            foreach (var master in masterValues?.SetPointCoupling ?? new TechnologicalInstanceDBAssociation())
                Line(text, depth + 1, "SetPointCoupling \"" + master.Name + "\"");
            foreach (var master in masterValues?.ActualValueCoupling ?? new TechnologicalInstanceDBAssociation())
                Line(text, depth + 1, "ActualValueCoupling \"" + master.Name + "\"");
        }
    }

    public class TechnologicalParameterComposition : Composition<TechnologicalParameter>
    {
        public new TechnologicalParameter Find(string name)
        {
            // Openness's Find gives null for a name the object doesn't hold; this lookup never
            // returns null, so a misspelt parameter name silently yields a parameter whose Value
            // is null.
            return base.Find(name) ?? AddNew(new TechnologicalParameter { Name = name });
        }
    }

    public class TechnologicalParameter : EngineeringObject
    {
        public object Value { get; set; }
    }
}

namespace Siemens.Engineering.SW.TechnologicalObjects.Motion
{
    public class AxisHardwareConnectionProvider
    {
        public AxisHardwareConnectionInterface ActorInterface { get; } = new AxisHardwareConnectionInterface();
    }

    public class AxisHardwareConnectionInterface
    {
        internal DeviceItem connection;

        public bool IsConnected => connection != null;

        public void Connect(DeviceItem deviceItem)
        {
            connection = deviceItem ?? throw new EngineeringException("There is no hardware object to connect");
        }
    }

    public class SynchronousAxisMasterValues
    {
        public TechnologicalInstanceDBAssociation SetPointCoupling { get; } = new TechnologicalInstanceDBAssociation();

        public TechnologicalInstanceDBAssociation ActualValueCoupling { get; } = new TechnologicalInstanceDBAssociation();
    }

    public class TechnologicalInstanceDBAssociation : Composition<TechnologicalInstanceDB>
    {
        public void Add(TechnologicalInstanceDB technologicalObject)
        {
            items.Add(technologicalObject);
        }
    }
}
