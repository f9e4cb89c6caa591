/*
 * Pins the selection data behind the drop-down lists, where each entry carries a display Text and
 * a Value and most lists depend on the chosen TIA Portal version, CPU, drive or communication
 * type. Counts and order numbers fix the catalogue tables, so adding or removing an entry breaks
 * the matching assertion. Some lookups throw NullReferenceException for an order number they don't
 * know, while others give an empty list for a release they have nothing for; the tests fix both.
 * Line module selections are filtered in place through a flag on each entry.
 */
using System;
using System.Linq;
using tiaOpennessLib.SelectionData;
using Xunit;
using static tiaOpennessLib.Enum.TIA;
using AxisEnum = tiaOpennessLib.Enum.Axis;
using LineModuleType = tiaOpennessLib.Enum.S120.LineModuleType;
using CommsType = tiaOpennessLib.Enum.V90.CommsType;

namespace tiaOpennessLib.Tests
{
    public class SelectionDataTests
    {
        [Fact]
        public void VersionsAndPlcFamiliesCarryTheEnumNamesAsValues()
        {
            // For versions and PLC families the Value is the enum member name, while the Text is
            // the readable form.
            Assert.Equal(new[] { "V14 SP1:V14SP1", "V15:V15" }, TIA.GetVersions().Select(x => x.Text + ":" + x.Value));
            Assert.Equal(new[] { "S7-1200:S71200", "S7-1500:S71500" }, PLC.GetPlcTypes().Select(x => x.Text + ":" + x.Value));
        }

        [Fact]
        public void CpusAreListedForTheReleasesTheirFirmwareTablesName()
        {
            // Both releases offer the same nineteen S7-1200 CPUs, whose Text joins the CPU name
            // and its order number.
            Assert.Equal(19, PLC.GetAvailableS71200Plcs(Versions.V14SP1).Count);
            Assert.Equal(19, PLC.GetAvailableS71200Plcs(Versions.V15).Count);
            Assert.Equal("CPU 1211C DC/DC/DC (6ES7 211-1AE40-0XB0)", PLC.GetAvailableS71200Plcs(Versions.V15)[0].Text);

            // The S7-1500 table for V15 has eight more CPUs than the one for V14 SP1; V14 SP1
            // lacks both order numbers checked below, and V15 lists the first.
            var v15 = PLC.GetAvailableS71500Plcs(Versions.V15).Select(x => x.Value).ToList();
            var v14 = PLC.GetAvailableS71500Plcs(Versions.V14SP1).Select(x => x.Value).ToList();
            Assert.Equal(29, v15.Count);
            Assert.Equal(21, v14.Count);
            Assert.Contains("6ES7 511-1CK01-0AB0", v15);
            Assert.DoesNotContain("6ES7 511-1CK01-0AB0", v14);
            Assert.DoesNotContain("6ES7 516-3UN00-0AB0", v14);
        }

        [Fact]
        public void CpuFirmwareIsPrefixedWithVAndAnUnknownOrderNumberThrows()
        {
            // Firmware entries carry the V prefix in both Text and Value.
            Assert.Equal(new[] { "V4.1", "V4.2" }, PLC.GetAvailableS71200PlcFirmwareVersionsFromPlcOrderNo(Versions.V15, "6ES7 214-1AF40-0XB0").Select(x => x.Value));
            Assert.Equal(new[] { "V1.8", "V2.0", "V2.1", "V2.5" }, PLC.GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(Versions.V15, "6ES7 516-3AN01-0AB0").Select(x => x.Text));
            // The same CPU under V14 SP1 stops at V2.1 and lacks the V2.5 that V15 offers.
            Assert.Equal(new[] { "V1.8", "V2.0", "V2.1" }, PLC.GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(Versions.V14SP1, "6ES7 516-3AN01-0AB0").Select(x => x.Value));
            // An S7-1200 order number passed to the S7-1500 lookup throws NullReferenceException,
            // but an S7-1500 CPU absent from the V14 SP1 firmware table gives an empty list.
            Assert.Throws<NullReferenceException>(() => PLC.GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(Versions.V15, "6ES7 214-1AF40-0XB0"));
            Assert.Empty(PLC.GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(Versions.V14SP1, "6ES7 511-1CK01-0AB0"));
        }

        [Fact]
        public void V90DeviceAndControlTypesAreFilteredByCommsType()
        {
            // Profinet is the only V90 device type offered, yet the filter also takes
            // PulseTrainOutput, for which only function block control is allowed.
            Assert.Equal(new[] { "Profinet" }, V90.GetDeviceTypes().Select(x => x.Value));
            Assert.Equal(new[] { "FunctionBlock", "TechnologyObject" }, V90.GetAxisControlTypes().Select(x => x.Value));
            Assert.Equal(new[] { "FunctionBlock", "TechnologyObject" }, V90.GetAxisControlTypesFilteredByDeviceType(CommsType.Profinet).Select(x => x.Value));
            Assert.Equal(new[] { "FunctionBlock" }, V90.GetAxisControlTypesFilteredByDeviceType(CommsType.PulseTrainOutput).Select(x => x.Value));
        }

        [Fact]
        public void V90DrivesAndFirmwareFollowTheTiaVersion()
        {
            var drives = V90.GetAvailableV90Selections(Versions.V14SP1);
            Assert.Equal(15, drives.Count);
            Assert.Equal("V90 PN, 1AC/3AC 200V-240V, 0.1kW", drives[0].Text);
            Assert.Equal("6SL3 210-5FB10-1UF0", drives[0].Value);
            // V15 extends this drive's firmware from V1.1 to V1.3, and an order number missing
            // from the table throws NullReferenceException.
            Assert.Equal(new[] { "V1.0", "V1.1" }, V90.GetAvailableV90FirmwareVersionsFromV90OrderNo(Versions.V14SP1, "6SL3 210-5FE17-0UF0").Select(x => x.Value));
            Assert.Equal(new[] { "V1.0", "V1.1", "V1.2", "V1.3" }, V90.GetAvailableV90FirmwareVersionsFromV90OrderNo(Versions.V15, "6SL3 210-5FE17-0UF0").Select(x => x.Value));
            Assert.Throws<NullReferenceException>(() => V90.GetAvailableV90FirmwareVersionsFromV90OrderNo(Versions.V15, "6SL3 210-0XX00-0XX0"));
        }

        [Fact]
        public void AxisTypesAreFilteredByControlTypeAndEncodersListed()
        {
            // Synchronous axes appear only for technology object control; function block control
            // offers speed and position axes.
            Assert.Equal(new[] { "Speed", "Position", "Synchronous" }, Axis.GetAxisTypes().Select(x => x.Value));
            Assert.Equal(new[] { "Speed", "Position", "Synchronous" }, Axis.GetAxisTypesFilteredByControlType(AxisEnum.ControlType.TechnologyObject).Select(x => x.Value));
            Assert.Equal(new[] { "Speed", "Position" }, Axis.GetAxisTypesFilteredByControlType(AxisEnum.ControlType.FunctionBlock).Select(x => x.Value));
            // Encoder entries use the same word for Text and Value.
            Assert.Equal(new[] { "Incremental:Incremental", "Absolute:Absolute" }, Axis.GetEncoderTypes().Select(x => x.Text + ":" + x.Value));
        }

        [Fact]
        public void ControlUnitFirmwareExistsForV15Only()
        {
            // The first control unit has three firmware versions under V15 and none under V14 SP1,
            // where the lookup returns an empty list instead of throwing.
            Assert.Equal(new[] { "V4.8", "V5.1", "V5.1.1" }, S120.GetAvailableControlUnitFirmwareVersionsFromControlUnit(Versions.V15, S120.controlUnits[0]).Select(x => x.Value));
            Assert.Empty(S120.GetAvailableControlUnitFirmwareVersionsFromControlUnit(Versions.V14SP1, S120.controlUnits[0]));
        }

        [Fact]
        public void LineModulesAreFilteredByTypeWithSmartLineModulesByDefault()
        {
            Assert.Equal(new[] { "ALM", "SLM", "BLM" }, S120.GetAvailableLineModuleTypes().Select(x => x.Value));

            // A fresh selection list holds nine entries, each with filter set, and GetDescription
            // joins the module type with its order number.
            var selections = S120.GetAvailableLineModuleSelections();
            Assert.Equal(9, selections.Count);
            Assert.All(selections, x => Assert.True(x.filter));
            Assert.Equal("Active Line Module (6SL3130-7TE21-6Axx)", selections[0].GetDescription());

            // Filtering rewrites each entry's filter flag and returns the same list it was given;
            // with no type argument only the three smart line modules keep the flag.
            Assert.Same(selections, S120.FilterAvailableLineModuleSelections(selections));
            Assert.Equal(new[] { "6SL3130-6TE21-6Axx", "6SL3130-6TE23-6Axx", "6SL3130-6TE25-5Axx" }, selections.Where(x => x.filter).Select(x => x.orderNo));
            // Each call sets the flags anew for its type, so after the BLM filter only the three
            // basic modules pass, whatever the earlier SLM filter left.
            S120.FilterAvailableLineModuleSelections(selections, LineModuleType.BLM);
            Assert.Equal(new[] { "6SL3130-1TE22-0Axx", "6SL3130-1TE24-0Axx", "6SL3130-1TE31-0Axx" }, selections.Where(x => x.filter).Select(x => x.orderNo));
            S120.FilterAvailableLineModuleSelections(selections, LineModuleType.ALM);
            Assert.Equal(3, selections.Count(x => x.filter && x.type == "Active Line Module"));
            // A new Get call again reports every entry as passing, untouched by the filtering done
            // on the earlier list.
            Assert.True(S120.GetAvailableLineModuleSelections().All(x => x.filter));
        }

        [Fact]
        public void MotorModuleSelectionsStartWithTheirTemplate()
        {
            // Each motor module list opens with a pattern entry holding x characters, followed by
            // the three real modules of that kind.
            Assert.Equal(new[] { "6SL3x2x-1xxxx-xxxx", "6SL3120-1TE13-0Axx", "6SL3120-1TE15-0Axx", "6SL3120-1TE21-0Axx" }, S120.GetAvailableSingleMotorModuleSelections().Select(x => x.orderNo));
            Assert.Equal(new[] { "6SL3x2x-2xxxx-xxxx", "6SL3120-2TE13-0Axx", "6SL3120-2TE15-0Axx", "6SL3120-2TE21-0Axx" }, S120.GetAvailableDoubleMotorModuleSelections().Select(x => x.orderNo));
        }

        [Fact]
        public void MotionControlVersionFollowsTheTiaVersionAndPlcFirmware()
        {
            // V14 SP1 offers the motion control versions 1.0 to 3.0, and its latest is the last of
            // them.
            Assert.Equal(new[] { "1.0", "2.0", "3.0" }, TechnologyObject.GetAllMotionControlVersions(Versions.V14SP1));
            Assert.Equal("3.0", TechnologyObject.GetLatestMotionControlVersion(Versions.V14SP1));
            Assert.Equal("4.0", TechnologyObject.GetLatestMotionControlVersion(Versions.V15));
            // The PLC firmware decides here, not the release: V2.5 gives 4.0 even under V14 SP1,
            // whose own latest is 3.0, while V2.1 under V15 and V2.0 under V14 SP1 both give 3.0;
            // the firmware is accepted with or without its V prefix.
            Assert.Equal("4.0", TechnologyObject.GetMotionControlVersionBasedOnPlcFirmwareVersion(Versions.V14SP1, "V2.5"));
            Assert.Equal("3.0", TechnologyObject.GetMotionControlVersionBasedOnPlcFirmwareVersion(Versions.V15, "V2.1"));
            Assert.Equal("4.0", TechnologyObject.GetMotionControlVersionBasedOnPlcFirmwareVersion(Versions.V15, "2.5"));
            Assert.Equal("3.0", TechnologyObject.GetMotionControlVersionBasedOnPlcFirmwareVersion(Versions.V14SP1, "V2.0"));
        }
    }
}
