/*
 * Holds every value the main window's pages bind to, copies each edit into a shared
 * Types.TiaSystem model of the project, PLC and drives, and stores user preferences in
 * Settings.Default. Setters trigger one another in a chain: drive comms type sets the control-type
 * choices, control type sets axis types, visibility flags and PLC type, PLC type sets the order
 * number, and order number sets the firmware list and version. Commands swap currentPage to move
 * between pages, add, remove or step through drives, and start a build. The build runs on the
 * Build object's BackgroundWorker: worker_DoWork drives TIA Portal step by step, and
 * worker_RunWorkerCompleted turns the result into log lines, a state, a progress bar style and an
 * optional log file. The constructor must resolve the TIA assemblies before it creates the system,
 * and only then load settings, commands and selection data.
 */
using MVVMLib.Core;
using MVVMLib.Models;
using MVVMLib.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using VELMETIX.Properties;
using VELMETIX.Views.Pages;

using System.Windows;
using Forms = System.Windows.Forms;
using System.Windows.Controls;
using ComboBoxItem = MVVMLib.Models.ComboBoxItem;
using ListBoxItem = MVVMLib.Models.ListBoxItem;
using Enum = tiaOpennessLib.Enum;
using Types = tiaOpennessLib.Types;

using static tiaOpennessLib.tiaOpenness;
using Siemens.Engineering;
using static tiaOpennessLib.SelectionData.TIA;
using static tiaOpennessLib.SelectionData.PLC;
using static tiaOpennessLib.SelectionData.V90;
using static tiaOpennessLib.SelectionData.Axis;

namespace VELMETIX.ViewModels
{
    /// <summary>
    /// Each hand-written setter returns at once when the new value equals the stored one, and
    /// otherwise stores it and calls ViewModelBase.RaisePropertyChanged. Because of that guard,
    /// assigning a property its current value does nothing, which is what ends the setter chains
    /// below.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        // ---------------------------------------------------------------------------
        // CLASSES 
        // ---------------------------------------------------------------------------
        public SoftwareRegistration reg = new SoftwareRegistration("V90-Project-Builder", MainViewModel.appVersion);
        /// <summary>
        /// Shared model that the setters write into and the build reads from. It is assigned only
        /// in the constructor, after AssemblyResolve, so any setter that touches it cannot work
        /// until then.
        /// </summary>
        private Types.TiaSystem system;

        // ---------------------------------------------------------------------------
        // PROPERTIES (backing fields)
        // ---------------------------------------------------------------------------

        // Activation Page
        private string _activationEmail;        // bound to activationEmailTxt
        /// <summary>
        /// Passed with activationEmail to reg.CheckActivationCodeMatchesEmail when leaving the
        /// activation code page.
        /// </summary>
        private string _activationCode;         // bound to activationCodeTxt

        // Settings Page
        private Boolean _showTiaPortalUiDuringBuild;
        /// <summary>
        /// Copies of stored preferences. LoadSettings fills them through their setters at start-up,
        /// and worker_RunWorkerCompleted reads them to decide whether to write a log file.
        /// </summary>
        private Boolean _createLogFileOnBuildSuccess;
        private Boolean _createLogFileOnBuildCancel;
        private Boolean _createLogFileOnBuildError;
        private Boolean _includeDemoRigHmiMappingFunction;

        // Build Page
        private tiaOpennessLib.Build _build;
        /// <summary>
        /// Created as a field so the constructor can show "Initialising..." before anything else is
        /// set up.
        /// </summary>
        private StatusBar _statusBar = new StatusBar();

        // Pages
        private Page _currentPage;
        /// <summary>
        /// Stays false until a build succeeds with the TIA Portal UI hidden.
        /// </summary>
        private Boolean _openProjectButtonVisibility = false;

        // Project Page
        private string _progressBarStyle = "ProgressBar";

        // PLC
        private string _plcName = "PLC";                                                // bound to plcNameTbx
        /// <summary>
        /// Its first eight characters name the device image. "6ES7 516-3AN01-0AB0" gives "6ES7
        /// 516", which matches the default image path below. At start-up InitialiseSelectionData
        /// assigns the first entry of the PLC list.
        /// </summary>
        private string _plcOrderNo = "6ES7 516-3AN01-0AB0";                             // bound to plcOrderNoTbx
        private string _selectionPlcImg = "/Res/Img/Devices/6ES7 516.png";              // bound to selectionImg
        private IList<ComboBoxItem> _plcTypeSelections;                                 // bound to plcTypeSelectionCb
        /// <summary>
        /// Replaced at start-up by the last entry of the firmware list for the chosen order number.
        /// </summary>
        private string _plcVersion = "V2.5";                                            // bound to plcVersionTbx           
        /// <summary>
        /// Starts as S71500, the only type TechnologyObject control allows, which fits the default
        /// control type further down.
        /// </summary>
        private Enum.PLC.PLCType _plcType = Enum.PLC.PLCType.S71500;                    // bound to None
        /// <summary>
        /// Copied to system.plc and handed to every drive whenever it changes.
        /// </summary>
        private string _plcIpAddress = "192.168.25.200";                                // bound to plcIPTbx
        private string _plcSubnetMask = "255.255.255.0";                                // bound to plcSubnetMaskTbx
        private string _plcProfinetName = "plc";                                        // bound to plcProfinetTbx
        private Boolean _plcTypeSelectionVisible;                                       // bound to plcTypeSelectionPanel
        private IList<ListBoxItem> _plcSelections;                                      // bound to plcSelectionCb
        private IList<ComboBoxItem> _plcVersions;                                       // bound to plcVersionCb

        // V90
        private IList<ComboBoxItem> _tiaPortalVersionSelections;
        private string _defaultProjectLocation;                                         // bound to defaultProjectLocationTbx
        /// <summary>
        /// One-based position of the drive shown on the hardware page. Every per-drive setter reads
        /// system.v90[selectedV90Index - 1]. InitialiseSelectionData sets it to 1 after adding the
        /// first drive.
        /// </summary>
        private int _selectedV90Index;                                                  // bound to None
        /// <summary>
        /// Copy of system.v90.Count kept for binding. It is refreshed on add, remove and every
        /// index change.
        /// </summary>
        private int _v90Count = 1;
        private string _v90Name = "Drive_1";
        private IList<ComboBoxItem> _v90DeviceTypeSelections;                           // bound to v90DeviceTypeSelection
        /// <summary>
        /// Default comms type. InitialiseSelectionData uses it to filter the first control-type
        /// list.
        /// </summary>
        private Enum.V90.CommsType _v90DeviceType = Enum.V90.CommsType.Profinet;
        private IList<ComboBoxItem> _v90AxisControlTypeSelections;                      // bound to v90AxisControlTypeSelection
        /// <summary>
        /// A single control type shared by all drives, not stored per drive. Each drive only
        /// receives the isGsd flag that follows from it.
        /// </summary>
        private Enum.Axis.ControlType _v90AxisControlType = Enum.Axis.ControlType.TechnologyObject;
        private IList<ComboBoxItem> _v90AxisTypeSelections;                             // bound to v90AxisTypeSelection
        /// <summary>
        /// Default axis type. It is overwritten from the selected drive whenever the index changes.
        /// </summary>
        private Enum.Axis.AxisType _v90AxisType = Enum.Axis.AxisType.Position;
        private Boolean _virtualAxisSelection = false;                                  // bound to virtualAxisSelectionCb
        private Boolean _virtualAxisSelectionVisible = true;                            // bound to virtualAxisSelectionPanel
        private IList<ListBoxItem> _v90Selections;                                      // bound to v90SelectionCb
        private string _v90OrderNo = "6SL3 210-5FB10-1UF0";                             // bound to v90OrderNoTbx
        private Boolean _v90SelectionVisible = true;                                    // bound to v90SelectionPanel
        private IList<ComboBoxItem> _v90EncoderTypeSelections;                          // bound to selectionEncoderType
        /// <summary>
        /// Has no initializer. The selected drive's encoder type is copied in whenever
        /// selectedV90Index changes.
        /// </summary>
        private Enum.Axis.EncoderType _v90EncoderType;
        private Boolean _encoderSelectionVisible = true;                    // bound to v90EncoderTypeSelectionPanel
        private IList<ComboBoxItem> _v90FirmwareVersions;                               // bound to v90FirmwareCb
        /// <summary>
        /// Overwritten from the drive on selection and kept or replaced whenever the drive order
        /// number changes.
        /// </summary>
        private string _v90FirmwareVersion = "V1.3";                                    // bound to v90FirmwareVersionTbx

        // TIA Portal
        private string _projectName = "NewProject";                                     // bound to projectNameTbx

        // Hardware
        private string _axisControlTypeInfo = "You have chosen Technology Object control.\n\nAvailable PLC selection:\n    - S7-1500\n\nAvailable axis types:\n    - Speed\n    - Position\n    - Synchronous\n    - Virtual\n\nRequires isochronous Profinet and more PLC CPU\nprocessing power."; // bound to axisControlTypeInfoTextblock


        // ---------------------------------------------------------------------------
        // PROPERTIES
        // ---------------------------------------------------------------------------
        public static string appVersion
        {
            get;
        } = "V" + Assembly.GetEntryAssembly().GetName().Version.ToString();

        // Activation
        public string activationEmail
        {
            get { return _activationEmail; }
            set
            {
                // Same guard, store and notify pattern as the other simple setters. Nothing else
                // depends on this value until the activation code is requested.
                if (_activationEmail == value) return;
                _activationEmail = value;
                this.RaisePropertyChanged("activationEmail");
            }
        }
        public string activationCode
        {
            get { return _activationCode; }
            set
            {
                if (_activationCode == value) return;
                _activationCode = value;
                this.RaisePropertyChanged("activationCode");
            }
        }

        // Settings
        public Boolean showTiaPortalUiDuringBuild
        {
            get { return _showTiaPortalUiDuringBuild; }
            set
            {
                if (_showTiaPortalUiDuringBuild == value) return;
                _showTiaPortalUiDuringBuild = value;
                this.RaisePropertyChanged("showTiaPortalUiDuringBuild");
                // Save the setting because its a user preference thing
                Settings.Default["showProjectBuild"] = _showTiaPortalUiDuringBuild;
                // Save runs on each real change. That includes LoadSettings at start-up whenever a
                // stored value differs from the field's initial value.
                Settings.Default.Save();
            }
        }
        public Boolean createLogFileOnBuildSuccess
        {
            get { return _createLogFileOnBuildSuccess; }
            set
            {
                if (_createLogFileOnBuildSuccess == value) return;
                _createLogFileOnBuildSuccess = value;
                this.RaisePropertyChanged("createLogFileOnBuildSuccess");
                // Read in the success branch of worker_RunWorkerCompleted.
                Settings.Default.createLogFileOnBuildSuccess = _createLogFileOnBuildSuccess;
                Settings.Default.Save();
            }
        }
        public Boolean createLogFileOnBuildCancel
        {
            get { return _createLogFileOnBuildCancel; }
            set
            {
                if (_createLogFileOnBuildCancel == value) return;
                _createLogFileOnBuildCancel = value;
                this.RaisePropertyChanged("createLogFileOnBuildCancel");
                // Read in the cancelled branch of worker_RunWorkerCompleted.
                Settings.Default.createLogFileOnBuildCancel = _createLogFileOnBuildCancel;
                Settings.Default.Save();
            }
        }
        public Boolean createLogFileOnBuildError
        {
            get { return _createLogFileOnBuildError; }
            set
            {
                if (_createLogFileOnBuildError == value) return;
                _createLogFileOnBuildError = value;
                this.RaisePropertyChanged("createLogFileOnBuildError");
                // Read in the error branch of worker_RunWorkerCompleted.
                Settings.Default.createLogFileOnBuildError = _createLogFileOnBuildError;
                Settings.Default.Save();
            }
        }
        public Boolean includeDemoRigHmiMappingFunction
        {
            get { return _includeDemoRigHmiMappingFunction; }
            set
            {
                if (_includeDemoRigHmiMappingFunction == value) return;
                _includeDemoRigHmiMappingFunction = value;
                this.RaisePropertyChanged("includeDemoRigHmiMappingFunction");
                // Passed only to CreateV90TechnologyObjectFunctionBlocks, so it affects builds
                // under TechnologyObject control and nothing else.
                Settings.Default.includeDemoRigHmiMappingFunction = _includeDemoRigHmiMappingFunction;
                Settings.Default.Save();
            }
        }

        // Build
        public tiaOpennessLib.Build build
        {
            get { return _build; }
            set
            {
                // A new Build is assigned for each build run. Raising the change lets the build
                // page bind to the new log and state.
                if (_build == value) return;
                _build = value;
                this.RaisePropertyChanged("build");
            }
        }


        // TIA Portal - some of these need to sit in the TIA system class I think
        public Enum.TIA.Versions tiaPortalVersion
        {
            // Fixed at V15 with no setter. It is passed to AssemblyResolve and to every
            // order-number, firmware and file-extension lookup, so changing it here switches
            // assemblies and data together.
            get;
        } = Enum.TIA.Versions.V15;


        // Status bar
        public StatusBar statusBar
        {
            get { return _statusBar; }
            set
            {
                if (_statusBar == value) return;
                _statusBar = value;
                this.RaisePropertyChanged("statusBar");
            }
        }

        // Pages
        public Page currentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage == value) return;
                // Every navigation command builds a new page and passes it this view model. Some
                // handlers check the runtime type name of the current page to decide what to do.
                _currentPage = value;
                this.RaisePropertyChanged("currentPage");
            }
        }
        public Boolean openProjectButtonVisibility
        {
            get { return _openProjectButtonVisibility; }
            set
            {
                if (_openProjectButtonVisibility == value) return;
                _openProjectButtonVisibility = value;
                // Set to true only in the success branch of worker_RunWorkerCompleted.
                this.RaisePropertyChanged("openProjectButtonVisibility");
            }
        }

        // TIA Portal
        public string projectName
        {
            get { return _projectName; }
            set
            {
                if (_projectName == value) return;
                _projectName = value;
                this.RaisePropertyChanged("projectName");
                // Copied to the model at once. The build still reassigns system.project.name from
                // projectName before it checks whether the project exists.
                system.project.name = _projectName;
            }
        }
        public string progressBarStyle
        {
            get { return _progressBarStyle; }
            set
            {
                if (_progressBarStyle == value) return;
                _progressBarStyle = value;
                this.RaisePropertyChanged("progressBarStyle");
            }
        }
        // PLC
        public string plcName
        {
            get { return _plcName; }
            set
            {
                if (_plcName == value) return;
                _plcName = value;
                this.RaisePropertyChanged("plcName");

                // The model's PLC name always follows this field.
                system.plc.name = _plcName;
            }
        }
        public string plcOrderNo
        {
            get { return _plcOrderNo; }
            set
            {
                if (_plcOrderNo == value) return;
                _plcOrderNo = value;
                this.RaisePropertyChanged("plcOrderNo");

                // If nothing in the PLC order no combobox to pick a device, dont execute the following
                if (_plcOrderNo == null) return;

                // Reached only for a non-null order number, so clearing the combobox leaves the
                // model and image alone. The image path below takes Substring(0, 8), so order
                // numbers need at least eight characters.
                system.plc.orderNo = _plcOrderNo;

                // Change the image in plc page on change of order no.
                selectionPlcImg = $"/Res/Img/Devices/{_plcOrderNo.Substring(0, 8)}.png";

                // Taken before the list is replaced so the user's choice can survive. If "V2.5" is
                // in the new list it stays selected, otherwise the last entry is chosen. An empty
                // list would make that index -1.
                string rememberedPlcVersion = plcVersion;
                // The lookup uses system.plc.orderNo, which was set to the new value just above,
                // and the list family follows the current plcType.
                if (plcType == Enum.PLC.PLCType.S71200) plcVersions = GetAvailableS71200PlcFirmwareVersionsFromPlcOrderNo(tiaPortalVersion, system.plc.orderNo);
                else plcVersions = GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(tiaPortalVersion, system.plc.orderNo);

                // if the firmware version of the currently selected drive exists in the new list, select that. 
                if (plcVersions.FirstOrDefault(x => x.Value.ToString() == rememberedPlcVersion) != null)
                    plcVersion = rememberedPlcVersion; // keep current version
                else
                    plcVersion = plcVersions[plcVersions.Count - 1].Value.ToString(); // latest version
            }
        }
        public string selectionPlcImg
        {
            get { return _selectionPlcImg; }
            set
            {
                if (_selectionPlcImg == value) return;
                _selectionPlcImg = value;
                this.RaisePropertyChanged("selectionPlcImg");
            }
        }
        public string plcVersion
        {
            get { return _plcVersion; }
            set
            {
                if (_plcVersion == value) return;
                _plcVersion = value;
                this.RaisePropertyChanged("plcVersion");

                // The model's PLC firmware version follows whatever this setter receives,
                // including the automatic choices made by plcOrderNo.
                system.plc.version = _plcVersion;
            }
        }
        public IList<ComboBoxItem> plcTypeSelections
        {
            get { return _plcTypeSelections; }
            set
            {
                if (_plcTypeSelections == value) return;
                _plcTypeSelections = value;
                this.RaisePropertyChanged("plcTypeSelections");
            }
        }
        public Enum.PLC.PLCType plcType
        {
            get { return _plcType; }
            set
            {
                // Setting the same type again does nothing, so the order number and firmware are
                // not recalculated.
                if (_plcType == value) return;

                _plcType = value;
                this.RaisePropertyChanged("plcType");

                // Get list of available PLC for use in GUI and default selection
                if (_plcType == Enum.PLC.PLCType.S71200) plcSelections = GetAvailableS71200Plcs(tiaPortalVersion);
                else plcSelections = GetAvailableS71500Plcs(tiaPortalVersion);
                // Takes the first PLC in the new list and runs the plcOrderNo setter, which
                // updates the image, firmware list and version. If that first entry equals the
                // current order number, the setter returns early and none of these are refreshed.
                plcOrderNo = plcSelections[0].Value; // Set this to the first one in the PLC order no ordered combobox
            }
        }
        /// <summary>
        /// True only under FunctionBlock control, where the user may choose the PLC type. Under
        /// TechnologyObject the type is forced to S71500.
        /// </summary>
        public Boolean plcTypeSelectionVisible
        {
            get { return _plcTypeSelectionVisible; }
            set
            {
                if (_plcTypeSelectionVisible == value) return;
                _plcTypeSelectionVisible = value;
                this.RaisePropertyChanged("plcTypeSelectionVisible");
            }
        }
        public IList<ListBoxItem> plcSelections
        {
            get { return _plcSelections; }
            set
            {
                if (_plcSelections == value) return;
                _plcSelections = value;
                this.RaisePropertyChanged("plcSelections");
            }
        }
        public IList<ComboBoxItem> plcVersions
        {
            get { return _plcVersions; }
            set
            {
                if (_plcVersions == value) return;
                _plcVersions = value;
                this.RaisePropertyChanged("plcVersions");
            }
        }
        public string plcIpAddress
        {
            get { return _plcIpAddress; }
            set
            {
                if (_plcIpAddress == value) return;
                _plcIpAddress = value;
                this.RaisePropertyChanged("plcIpAddress");

                // The PLC address goes into the model first, then to each drive.
                system.plc.ipAddress = _plcIpAddress;
                // Each drive gets its one-based position and the PLC address: drive 1 gets (1,
                // address), drive 2 gets (2, address), and so on. Adding drives uses the same
                // numbering.
                for (int i = 0; i < system.v90.Count; i++)
                {
                    system.v90[i].SetIpAddress(i + 1, _plcIpAddress);
                }
            }
        }
        public string plcSubnetMask
        {
            get { return _plcSubnetMask; }
            set
            {
                if (_plcSubnetMask == value) return;
                _plcSubnetMask = value;
                this.RaisePropertyChanged("plcSubnetMask");

                // Only the model is updated. Drives are not told of subnet changes.
                system.plc.subnetMask = _plcSubnetMask;
            }
        }
        public string plcProfinetName
        {
            get { return _plcProfinetName; }
            set
            {
                if (_plcProfinetName == value) return;
                _plcProfinetName = value;
                this.RaisePropertyChanged("plcProfinetName");

                // The model's Profinet name for the PLC follows this field.
                system.plc.profinetName = _plcProfinetName;
            }
        }

        // TIA Portal global project PLC version
        public IList<ComboBoxItem> tiaPortalVersionSelections
        {
            // Filled once at start-up from GetVersions. Nothing in this class reads the choice
            // back, and tiaPortalVersion stays fixed.
            get { return _tiaPortalVersionSelections; }
            set
            {
                if (_tiaPortalVersionSelections == value) return;
                _tiaPortalVersionSelections = value;
                this.RaisePropertyChanged("tiaPortalVersionSelections");
            }
        }

        // V90
        public string defaultProjectLocation
        {
            get { return _defaultProjectLocation; }
            set
            {
                if (_defaultProjectLocation == value) return;
                _defaultProjectLocation = value;
                this.RaisePropertyChanged("defaultProjectLocation");

                // The model's project path follows this field. LoadSettings also assigns the path
                // directly, in case this setter returned early.
                system.project.path = _defaultProjectLocation;

                // This value needs to update every time its changed
                Settings.Default.defaultProjectLocation = _defaultProjectLocation;
                // Saved on every real change so the next start opens with the last folder chosen.
                Settings.Default.Save();
            }
        }
        public int selectedV90Index
        {
            get { return _selectedV90Index; }
            set
            {
                // The equality check runs before clamping. With three drives, Next from 3 passes
                // 4, which differs from 3, is clamped back to 3, and the refresh below runs again
                // for the same drive. With no drives the value is kept unclamped.
                if (_selectedV90Index == value) return;

                // Count + 1 when you press the plus button, so we want to force to the last item - 1
                if (value < 1)
                    _selectedV90Index = 1;
                else if (value > system.v90.Count && system.v90.Count > 0)
                    _selectedV90Index = system.v90.Count;
                else
                    _selectedV90Index = value;
                // Raised first so the properties below are updated for the correct axis
                this.RaisePropertyChanged("selectedV90Index");

                // Kept in step here because removing or adding drives changes the count before the
                // index moves.
                v90Count = system.v90.Count;
                // Update the UI to current index values.
                 v90Name = system.v90[selectedV90Index - 1].name;
                 // Each of these setters writes back into the same drive, so copying a drive's own
                 // values into the UI leaves it unchanged. Version is set before order number, so
                 // the v90OrderNo setter remembers this drive's version when it rebuilds the
                 // firmware list. If that version is missing from the list, the drive's stored
                 // version is replaced.
                 v90AxisType = system.v90[selectedV90Index - 1].axisType;
                 virtualAxisSelection = system.v90[selectedV90Index - 1].virtualAxis;
                 v90FirmwareVersion = system.v90[selectedV90Index - 1].version;
                 v90OrderNo = system.v90[selectedV90Index - 1].orderNo;
                 // Visibility comes from the shared control type and the values just loaded,
                 // because the drive-specific setters above do not all update these flags.
                 virtualAxisSelectionVisible = v90AxisControlType == Enum.Axis.ControlType.TechnologyObject;
                 v90SelectionVisible = !virtualAxisSelection && v90AxisControlType != Enum.Axis.ControlType.FunctionBlock;
                 encoderSelectionVisible = v90AxisType != Enum.Axis.AxisType.Speed && v90AxisControlType != Enum.Axis.ControlType.FunctionBlock;
                 // Loaded last. The encoder type does not affect any other setter.
                 v90EncoderType = system.v90[selectedV90Index - 1].encoderType;

                // Only the newly selected drive gets isGsd here. A drive not selected since the
                // control type last changed keeps its earlier flag until it is selected.
                system.v90[selectedV90Index - 1].isGsd = _v90AxisControlType == Enum.Axis.ControlType.FunctionBlock;
            }
        }
        public int v90Count
        {
            get { return _v90Count; }
            set
            {
                // Only mirrors the list size for display. Changing it does not add or remove
                // drives.
                if (_v90Count == value) return;
                _v90Count = value;
                this.RaisePropertyChanged("v90Count");
            }
        }
        public IList<ComboBoxItem> v90DeviceTypeSelections
        {
            get { return _v90DeviceTypeSelections; }
            set
            {
                if (_v90DeviceTypeSelections == value) return;
                _v90DeviceTypeSelections = value;
                this.RaisePropertyChanged("v90DeviceTypeSelections");
            }
        }
        public Enum.V90.CommsType v90DeviceType
        {
            get { return _v90DeviceType; }
            set
            {
                // An unchanged comms type skips the whole chain below.
                if (_v90DeviceType == value) return;
                _v90DeviceType = value;
                this.RaisePropertyChanged("v90DeviceType");

                // Captured before the control-type list is replaced, so the previous choice can be
                // reapplied. Assigning the same value back does nothing, so the control-type chain
                // runs only on a real change.
                Enum.Axis.ControlType oldValue = v90AxisControlType;

                // Update available axis control types and axis types based on the device selection
                v90AxisControlTypeSelections = GetAxisControlTypesFilteredByDeviceType(_v90DeviceType);

                // A PulseTrainOutput drive cannot take TechnologyObject control, so that choice falls
                // back to FunctionBlock. Setting it runs the control-type cascade: axis types, virtual
                // axis, visibility and PLC type.
                if (_v90DeviceType == Enum.V90.CommsType.PulseTrainOutput && oldValue == Enum.Axis.ControlType.TechnologyObject) // if v90 doesnt have the capability for tech objects
                    v90AxisControlType = Enum.Axis.ControlType.FunctionBlock;
                else
                    v90AxisControlType = oldValue;
            }
        }
        public IList<ComboBoxItem> v90AxisControlTypeSelections
        {
            get { return _v90AxisControlTypeSelections; }
            set
            {
                if (_v90AxisControlTypeSelections == value) return;
                _v90AxisControlTypeSelections = value;
                this.RaisePropertyChanged("v90AxisControlTypeSelections");
            }
        }
        public Enum.Axis.ControlType v90AxisControlType
        {
            get { return _v90AxisControlType; }
            set
            {
                // An unchanged control type skips the axis, visibility, PLC and info-text updates.
                if (_v90AxisControlType == value) return;
                _v90AxisControlType = value;
                this.RaisePropertyChanged("v90AxisControlType");

                // Update available axis types based on the control type selection
                Enum.Axis.AxisType oldV90AxisType = v90AxisType;
                // Replaces the choices first, so the axis type chosen next is one the new list
                // offers.
                v90AxisTypeSelections = GetAxisTypesFilteredByControlType(_v90AxisControlType);
                // Synchronous is not offered under FunctionBlock (see the info text below), so it
                // falls back to Position. Any other axis type is kept.
                if (oldV90AxisType == Enum.Axis.AxisType.Synchronous && (_v90AxisControlType == Enum.Axis.ControlType.FunctionBlock))
                    v90AxisType = Enum.Axis.AxisType.Position; // default axis type
                else
                    v90AxisType = oldV90AxisType;

                // Disable virtual axis checkbox and slect the one you've picked if tech object is the control type
                if (_v90AxisControlType == Enum.Axis.ControlType.FunctionBlock)
                    virtualAxisSelection = false;

                // ALL VIRTUAL AXIS STUFF ONLY RELEVANT IF TO CONTROL TYPE SELECTED
                virtualAxisSelectionVisible = _v90AxisControlType == Enum.Axis.ControlType.TechnologyObject;
                // Evaluated after virtualAxisSelection may have been cleared above, so the drive
                // selection panel reappears when switching to FunctionBlock.
                v90SelectionVisible = !virtualAxisSelection && _v90AxisControlType != Enum.Axis.ControlType.FunctionBlock;
                // Reads v90AxisType after the possible Synchronous to Position fallback. For
                // example, Synchronous under FunctionBlock becomes Position, and the encoder panel
                // is still hidden because the control type is FunctionBlock.
                encoderSelectionVisible = v90AxisType != Enum.Axis.AxisType.Speed && _v90AxisControlType != Enum.Axis.ControlType.FunctionBlock;
                // Only FunctionBlock control lets the user pick the PLC type.
                plcTypeSelectionVisible = _v90AxisControlType == Enum.Axis.ControlType.FunctionBlock;

                // TechnologyObject supports only S7-1500. Switching the type runs the plcType setter,
                // which resets the order number to the first S7-1500 entry and reselects the
                // firmware.
                if (_v90AxisControlType == Enum.Axis.ControlType.TechnologyObject)
                    plcType = Enum.PLC.PLCType.S71500;

                // Marks the selected drive as a GSD drive exactly when control is FunctionBlock.
                // Other drives are marked when they are next selected.
                system.v90[selectedV90Index - 1].isGsd = _v90AxisControlType == Enum.Axis.ControlType.FunctionBlock;

                // Specific item information text
                switch (_v90AxisControlType)
                {
                    case Enum.Axis.ControlType.TechnologyObject:
                        // The same text as the field's initializer, so the panel reads the same
                        // before and after the first change.
                        axisControlTypeInfo = "You have chosen Technology Object control.\n\nAvailable PLC selection:\n    - S7-1500\n\nAvailable axis types:\n    - Speed\n    - Position\n    - Synchronous\n    - Virtual\n\nRequires isochronous Profinet and more PLC CPU\nprocessing power.";
                        break;
                    case Enum.Axis.ControlType.FunctionBlock:
                        // Lists both PLC types and only Speed and Position, in line with the
                        // Synchronous fallback above.
                        axisControlTypeInfo = "You have chosen function block control.\n\nAvailable PLC selection:\n    - S7-1200\n    - S7-1500\n\nAvailable axis types:\n    - Speed\n    - Position\n\nV90s must be commissioned seperately via V-ASSISTANT.";
                        break;
                    default:
                        // Any other control type clears the panel.
                        axisControlTypeInfo = "";
                        break;
                }
            }
        }
        public IList<ComboBoxItem> v90AxisTypeSelections
        {
            get { return _v90AxisTypeSelections; }
            set
            {
                if (_v90AxisTypeSelections == value) return;
                _v90AxisTypeSelections = value;
                this.RaisePropertyChanged("v90AxisTypeSelections");
            }
        }
        public Enum.Axis.AxisType v90AxisType
        {
            get { return _v90AxisType; }
            set
            {
                if (_v90AxisType == value) return;
                _v90AxisType = value;
                this.RaisePropertyChanged("v90AxisType");

                // The selected drive's axis type follows this field. Selecting another drive loads
                // that drive's own value back.
                system.v90[selectedV90Index - 1].axisType = _v90AxisType;

                // Encoder config only relevant if its not a speed axis or a GSD axis
                encoderSelectionVisible = ((_v90AxisType != Enum.Axis.AxisType.Speed) && v90AxisControlType != Enum.Axis.ControlType.FunctionBlock);
            }
        }
        public string v90Name
        {
            get { return _v90Name; }
            set
            {
                if (_v90Name == value) return;
                _v90Name = value;
                this.RaisePropertyChanged("v90Name");

                // Renames only the drive at the selected position.
                system.v90[selectedV90Index - 1].name = _v90Name;
            }
        }
        public Boolean virtualAxisSelection
        {
            get { return _virtualAxisSelection; }
            set
            {
                if (_virtualAxisSelection == value) return;
                _virtualAxisSelection = value;
                this.RaisePropertyChanged("virtualAxisSelection");

                // Stored per drive, while visibility is worked out from this value and the shared
                // control type.
                system.v90[selectedV90Index - 1].virtualAxis = _virtualAxisSelection;
                // With a virtual axis, or under FunctionBlock, the drive order number panel is
                // hidden.
                v90SelectionVisible = !virtualAxisSelection && v90AxisControlType != Enum.Axis.ControlType.FunctionBlock;
            }
        }
        public Boolean virtualAxisSelectionVisible
        {
            get { return _virtualAxisSelectionVisible; }
            set
            {
                if (_virtualAxisSelectionVisible == value) return;
                _virtualAxisSelectionVisible = value;
                this.RaisePropertyChanged("virtualAxisSelectionVisible");
            }
        }
        public IList<ListBoxItem> v90Selections
        {
            get { return _v90Selections; }
            set
            {
                if (_v90Selections == value) return;
                _v90Selections = value;
                this.RaisePropertyChanged("v90Selections");
            }
        }
        public string v90OrderNo
        {
            get { return _v90OrderNo; }
            set
            {
                if (_v90OrderNo == value) return;
                _v90OrderNo = value;
                this.RaisePropertyChanged("v90OrderNo");

                // The drive's order number is stored before its firmware list is fetched.
                system.v90[selectedV90Index - 1].orderNo = _v90OrderNo;

                // Get firmware info from database for drop down selection
                string rememberedFirmwareVersion = v90FirmwareVersion;
                // The current version is remembered before the list changes. If it exists in the
                // new list it stays, otherwise the last entry is taken. An empty list would make
                // that index -1.
                v90FirmwareVersions = GetAvailableV90FirmwareVersionsFromV90OrderNo(tiaPortalVersion, _v90OrderNo);
                if (v90FirmwareVersions.FirstOrDefault(x => x.Value.ToString() == rememberedFirmwareVersion) != null)
                    v90FirmwareVersion = rememberedFirmwareVersion; // keep current version
                else
                    v90FirmwareVersion = v90FirmwareVersions[v90FirmwareVersions.Count - 1].Value.ToString(); // latest version
            }
        }
        public Boolean v90SelectionVisible
        {
            get { return _v90SelectionVisible; }
            set
            {
                if (_v90SelectionVisible == value) return;
                _v90SelectionVisible = value;
                this.RaisePropertyChanged("v90SelectionVisible");
            }
        }
        public IList<ComboBoxItem> v90EncoderTypeSelections
        {
            get { return _v90EncoderTypeSelections; }
            set
            {
                if (_v90EncoderTypeSelections == value) return;
                _v90EncoderTypeSelections = value;
                this.RaisePropertyChanged("v90EncoderTypeSelections");
            }
        }
        public Enum.Axis.EncoderType v90EncoderType
        {
            get { return _v90EncoderType; }
            set
            {
                if (_v90EncoderType == value) return;
                _v90EncoderType = value;
                this.RaisePropertyChanged("v90EncoderType");

                // The selected drive's encoder type follows this field.
                system.v90[selectedV90Index - 1].encoderType = _v90EncoderType;
            }
        }
        public Boolean encoderSelectionVisible
        {
            get { return _encoderSelectionVisible; }
            set
            {
                if (_encoderSelectionVisible == value) return;
                _encoderSelectionVisible = value;
                this.RaisePropertyChanged("encoderSelectionVisible");
            }
        }
        public IList<ComboBoxItem> v90FirmwareVersions
        {
            get { return _v90FirmwareVersions; }
            set
            {
                if (_v90FirmwareVersions == value) return;
                _v90FirmwareVersions = value;
                this.RaisePropertyChanged("v90FirmwareVersions");
            }
        }
        public string v90FirmwareVersion
        {
            get { return _v90FirmwareVersion; }
            set
            {
                if (_v90FirmwareVersion == value) return;
                _v90FirmwareVersion = value;
                this.RaisePropertyChanged("v90FirmwareVersion");

                // The selected drive's firmware version follows this field, including automatic
                // choices made by v90OrderNo.
                system.v90[selectedV90Index - 1].version = _v90FirmwareVersion;
            }
        }

        // HARDWARE
        public string axisControlTypeInfo
        {
            // Shown on the hardware page and set only by the v90AxisControlType switch.
            get { return _axisControlTypeInfo; }
            set
            {
                if (_axisControlTypeInfo == value) return;
                _axisControlTypeInfo = value;
                this.RaisePropertyChanged("axisControlTypeInfo");
            }
        }


        // ---------------------------------------------------------------------------
        // UI COMMANDS
        // ---------------------------------------------------------------------------
        public CommandBase CloseWindowCommand { get; set; }
        /// <summary>
        /// Plain auto-properties that raise no change notification. A view must read them only
        /// after InitialiseCommands has run in the constructor.
        /// </summary>
        public CommandBase OpenAboutPageCommand { get; set; }
        public CommandBase CloseAboutPageCommand { get; set; }
        public CommandBase OpenActivationCodePageCommand { get; set; }
        public CommandBase OpenSettingsPageCommand { get; set; }
        public CommandBase OpenProjectPageCommand { get; set; }
        public CommandBase OpenControlPageCommand { get; set; }
        public CommandBase OpenAxisPageCommand { get; set; }
        public CommandBase OpenPlcPageCommand { get; set; }
        public CommandBase SetProjectLocationCommand { get; set; }
        public CommandBase BuildProjectCommand { get; set; }
        public CommandBase OpenProjectCommand { get; set; }
        public CommandBase PrevV90Command { get; set; }
        public CommandBase NextV90Command { get; set; }
        public CommandBase RemoveV90Command { get; set; }
        public CommandBase AddV90Command { get; set; }

        /// <summary>
        /// Wires each command to its handler. It is called once from the constructor, before
        /// InitialiseSelectionData.
        /// </summary>
        public void InitialiseCommands()
        {
            // Top menu
            OpenAboutPageCommand = new CommandBase(OpenAboutPageCommand_Executed);
            OpenSettingsPageCommand = new CommandBase(OpenSettingsPageCommand_Executed);

            // Navigation
            CloseAboutPageCommand = new CommandBase(CloseAboutPageCommand_Executed);
            OpenActivationCodePageCommand = new CommandBase(OpenActivationCodePageCommand_Executed);
            OpenProjectPageCommand = new CommandBase(OpenProjectPageCommand_Executed);
            OpenControlPageCommand = new CommandBase(OpenControlPageCommand_Executed);
            OpenAxisPageCommand = new CommandBase(OpenAxisPageCommand_Executed);
            OpenPlcPageCommand = new CommandBase(OpenPlcPageCommand_Executed);

            // Hardware page
            PrevV90Command = new CommandBase(PrevV90Command_Executed);
            NextV90Command = new CommandBase(NextV90Command_Executed);
            RemoveV90Command = new CommandBase(RemoveV90Command_Executed);
            AddV90Command = new CommandBase(AddV90Command_Executed);

            // Project config page
            SetProjectLocationCommand = new CommandBase(SetProjectLocationCommand_Executed);

            // Build page
            BuildProjectCommand = new CommandBase(BuildProjectCommand_Executed);
            OpenProjectCommand = new CommandBase(OpenProjectCommand_Executed);

            // Footer
            CloseWindowCommand = new CommandBase(CloseWindowCommand_Executed);
        }
        private void CloseWindowCommand_Executed(object sender, EventArgs e)
        {
            // Ends the whole application, not just this window.
            Application.Current.Shutdown();
        }
        private void OpenAboutPageCommand_Executed(object sender, EventArgs e)
        {
            // Shows the About page, which gets this view model like every other page.
            currentPage = new AboutPg(this);
        }
        private void CloseAboutPageCommand_Executed(object sender, EventArgs e)
        {
            // Returns to the project page when registration is valid, and to the activation page
            // otherwise.
            if (reg.CheckSoftwareRegistration())
                currentPage = new ProjectPg(this);
            else
                currentPage = new ActivationPg(this);
        }
        private void OpenActivationCodePageCommand_Executed(object sender, EventArgs e)
        {
            // Moves to the code entry page only when sending the code reports success. Otherwise
            // the user stays on the email page.
            if (reg.SendEmailActivationCode(activationEmail))
                currentPage = new ActivationCodePg(this);
        }
        private void OpenSettingsPageCommand_Executed(object sender, EventArgs e)
        {
            currentPage = new SettingsPg(this);
        }
        private void OpenProjectPageCommand_Executed(object sender, EventArgs e)
        {
            // Check the activation code matches the email we sent the activation code to
            if (currentPage.GetType().ToString() == "VELMETIX.Views.Pages.ActivationCodePg")
            {
                // This check runs only when leaving the code entry page, matched by the page's
                // full type name, so renaming or moving that class makes the check stop applying.
                if (reg.CheckActivationCodeMatchesEmail(activationEmail, activationCode))
                {
                    // Registry keys are written before navigating, so a later registration check
                    // on leaving the About page sends the user to the project page.
                    reg.SetActivationRegistryKeys();
                    currentPage = new ProjectPg(this);
                }
            }
            else
            {
                // From any other page the project page opens with no check.
                currentPage = new ProjectPg(this);
            }
        }

        private void OpenControlPageCommand_Executed(object sender, EventArgs e)
        {
            // Project name is set here coming out of the project page so we know a project exists for the add/remove page
            if (currentPage.GetType().ToString() == "VELMETIX.Views.Pages.ProjectPg")
            {
                // The model takes the current project name before the full path is built from it.
                system.project.name = projectName;
                // With path P and name N this gives P\N\N plus the version's file extension,
                // passed through Path.GetFullPath.
                system.project.fullPath = Path.GetFullPath(system.project.path + "\\" + system.project.name + "\\" + system.project.name + system.project.GetFiletypeExtenstion(tiaPortalVersion));

                // If that project already exists, the user stays on the project page with an
                // error.
                if (system.project.CheckIfProjectExists())
                {
                    this.statusBar.Set("Project already exists.", "error");
                    return;
                }
                else
                {
                    // Clears an earlier "Project already exists." message before moving on.
                    this.statusBar.Set("", "status");
                    currentPage = new ControlPg(this);
                }
            }
            else
            {
                currentPage = new ControlPg(this);
            }
        }

        private void OpenAxisPageCommand_Executed(object sender, EventArgs e)
        {
            // Opens the axis page with no checks.
            currentPage = new AxisPg(this);
        }
        private void OpenPlcPageCommand_Executed(object sender, EventArgs e)
        {
            // Opens the PLC page with no checks.
            currentPage = new PlcPg(this);
        }


        /// <summary>
        /// Failures are written to build.log and the status bar rather than thrown, and false is
        /// returned, so build must be assigned before this is called. Only the first failing check
        /// is logged.
        /// </summary>
        private bool UiFieldValidation()
        {
            // Each check throws, so the first failure skips the rest and lands in the catch.
            try
            {
                // Project Name empty or undefined
                if (string.IsNullOrEmpty(system.project.name))
                {
                    // A null or empty name stops the build.
                    throw new Exception("Please set the project name.");
                }
                // Project location set
                if (string.IsNullOrEmpty(system.project.path))
                {
                    // A null or empty folder stops the build.
                    throw new Exception("Please set the project location.");
                }
                // Both fields are set, so the build may go on.
                return true;
            }
            catch (Exception ex)
            {
                // Uses the build created by BuildProjectCommand_Executed, so the message lands in
                // that run's log.
                build.log.Add(ex.Message);
                this.statusBar.Set(ex.Message, "error");
                return false;
            }
        }

        private void SetProjectLocationCommand_Executed(object sender, EventArgs e)
        {
            // The dialog's result is not checked; only SelectedPath is.
            Forms.FolderBrowserDialog folderSelect = new Forms.FolderBrowserDialog();
            folderSelect.ShowDialog();

            // Cancelling leaves SelectedPath empty, so the stored location is kept.
            if (!string.IsNullOrWhiteSpace(folderSelect.SelectedPath))
                defaultProjectLocation = folderSelect.SelectedPath;
            // Releases the dialog after the path has been read.
            folderSelect.Dispose();
        }

        /// <summary>
        /// A new Build is created first because UiFieldValidation writes to its log. The name
        /// passed in is the model's name as it was before projectName is copied into it.
        /// </summary>
        private void BuildProjectCommand_Executed(object sender, EventArgs e)
        {
            // Create new build
            build = new tiaOpennessLib.Build(system.project.name);

            // Validate fields; an invalid name or location stops the build before it starts
            if (!UiFieldValidation()) return;

            // Is the project setup to standard?
            system.project.name = projectName;
            // The path comes from the model's own GetFullPath for tiaPortalVersion, not from the
            // string built when leaving the project page.
            system.project.fullPath = system.project.GetFullPath(tiaPortalVersion);
            // Stops without starting the worker. The build page is not shown, and the error goes
            // to the status bar.
            if (system.project.CheckIfProjectExists())
            {
                this.statusBar.Set("Project already exists.", "error");
                return;
            }

            // Reset Progress
            build.bgWorker.DoWork += new DoWorkEventHandler(worker_DoWork);
            // Handlers are attached to the new Build's worker, so they are attached once per run.
            build.bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // Progress reporting and cancellation are switched on before RunWorkerAsync, which is
            // required for them to work.
            build.bgWorker.WorkerReportsProgress = true;
            build.bgWorker.WorkerSupportsCancellation = true;

            // The state is reset before the first log line of the run.
            build.SetState(tiaOpennessLib.Build.BuildState.NotStarted, this.statusBar);
            build.log.Add("Build started");
            // Undoes the error or cancelled style left by a previous run.
            progressBarStyle = "ProgressBar";

            // start build progress
            build.bgWorker.RunWorkerAsync();

            // Switch page (after starting progress so the progress isnt blocked from showing
            currentPage = new BuildPg(this);
        }

        private void OpenProjectCommand_Executed(object sender, EventArgs e)
        {
            // Starts TIA Portal with the UI setting, then opens the project using the path stored
            // during the last build.
            system.CreateTiaPortalInstance(showTiaPortalUiDuringBuild);
            system.OpenProject();
        }
        private void PrevV90Command_Executed(object sender, EventArgs e)
        {
            // The selectedV90Index setter keeps the value at 1 or more.
            selectedV90Index--;
        }
        private void NextV90Command_Executed(object sender, EventArgs e)
        {
            // The selectedV90Index setter keeps the value at or below the drive count.
            selectedV90Index++;
        }
        private void RemoveV90Command_Executed(object sender, EventArgs e)
        {
            // Only the last drive is ever removed. When it is the one shown, the index steps back
            // first so it never points past the shortened list. Three drives with the third shown:
            // the index goes to 2, then drive 3 is removed.
            if (selectedV90Index == system.v90.Count && selectedV90Index > 1)
            {
                selectedV90Index--;
            }
            // The first drive is never removed, so at least one drive always remains.
            if (system.v90.Count > 1)
                system.v90.RemoveAt(system.v90.Count - 1); // Remove last item
            // Refreshed here because removing a drive that is not shown leaves the index
            // unchanged, and the index setter does not run.
            v90Count = system.v90.Count;
        }
        private void AddV90Command_Executed(object sender, EventArgs e)
        {
            // Create new IP Addresses
            system.v90.Add(new Types.DriveObject(system.v90.Count + 1, system.plc.ipAddress));
            // The new drive gets position Count plus 1 and the PLC address. Selecting it copies
            // its initial values into the UI fields.
            selectedV90Index = system.v90.Count;
            v90Count = system.v90.Count;
        }


        // ---------------------------------------------------------------------------
        // LOAD SETTINGS
        // ---------------------------------------------------------------------------
        private void LoadSettings()
        {
            // Values go through the setters, so each one is saved again if it differs from the
            // field's initial value.
            showTiaPortalUiDuringBuild = Settings.Default.showProjectBuild;
            defaultProjectLocation = Settings.Default.defaultProjectLocation;
            // Set directly so the model gets the stored path even when the setter above returned
            // early on an equal value.
            system.project.path = defaultProjectLocation;
            createLogFileOnBuildSuccess = Settings.Default.createLogFileOnBuildSuccess;
            createLogFileOnBuildCancel = Settings.Default.createLogFileOnBuildCancel;
            createLogFileOnBuildError = Settings.Default.createLogFileOnBuildError;
            includeDemoRigHmiMappingFunction = Settings.Default.includeDemoRigHmiMappingFunction;
        }

        // INITIALISE SELECTION DATA
        private void InitialiseSelectionData()
        {
            // TIA
            tiaPortalVersionSelections = GetVersions(); // dynamic load

            // PLC
            plcTypeSelections = GetPlcTypes(); // dynamic load

            // Get list of available PLC for use in GUI and default selection
            if (plcType == Enum.PLC.PLCType.S71200) plcSelections = GetAvailableS71200Plcs(tiaPortalVersion);
            else plcSelections = GetAvailableS71500Plcs(tiaPortalVersion);
            // Runs the plcOrderNo setter. If the first entry equals the default order number, that
            // setter does nothing, which is why the version list and version are set again below.
            plcOrderNo = plcSelections[0].Value; // Set this to the first one in the PLC order no ordered combobox

            // The list family follows plcType, and the lookup uses the order number held by the
            // model.
            if (plcType == Enum.PLC.PLCType.S71200) plcVersions = GetAvailableS71200PlcFirmwareVersionsFromPlcOrderNo(tiaPortalVersion, system.plc.orderNo);
            else plcVersions = GetAvailableS71500PlcFirmwareVersionsFromPlcOrderNo(tiaPortalVersion, system.plc.orderNo);
            // The last entry of the list is taken as the version.
            plcVersion = plcVersions[plcVersions.Count - 1].Value.ToString(); // Set the plc version to the latest plc firmware version available in filtered database search

            // V90
            // Add one available V90 to ensure a minimum size of the project
            system.v90.Add(new Types.DriveObject(1, system.plc.ipAddress));
            // Must come after the first drive is added, since the setter reads system.v90[0] and
            // copies its values into the UI.
            selectedV90Index = 1;
            // The lists after this are built from the defaults: Profinet comms type and
            // TechnologyObject control.
            v90DeviceTypeSelections = GetDeviceTypes();
            v90AxisControlTypeSelections = GetAxisControlTypesFilteredByDeviceType(v90DeviceType);
            v90AxisTypeSelections = GetAxisTypesFilteredByControlType(v90AxisControlType);
            v90Selections = GetAvailableV90Selections(tiaPortalVersion);
            v90EncoderTypeSelections = GetEncoderTypes();

            // Only the list is filled here. The version shown is the first drive's own, copied in
            // by the index setter.
            v90FirmwareVersions = GetAvailableV90FirmwareVersionsFromV90OrderNo(tiaPortalVersion, system.v90[selectedV90Index - 1].orderNo);
        }

        public MainViewModel()
        {
            // The status bar already exists as a field, so it can be used before the system is
            // created.
            statusBar.Set("Initialising...", "status");

            // Set which TIA version assemblies we want to use
            AssemblyResolve(tiaPortalVersion);

            // Create an instance of tiaOpennessLib.Types.TiaSystem - needs to be done here after we call AssemblyResolve();
            system = new Types.TiaSystem();

            // Settings load once the system exists, because defaultProjectLocation writes into
            // system.project.
            LoadSettings();

            // Commands are wired before the selection data is set up.
            InitialiseCommands();
            // Must run last, as its setters write into system.plc and system.v90.
            InitialiseSelectionData();

            // Clears the start-up message once everything is set up.
            statusBar.Set("", "status");
        }


        // ---------------------------------------------------------------------------
        // ACTUAL BUILD TASK
        // ---------------------------------------------------------------------------
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker thread. Each Update call marks the named step as
            // reached.
            build.Update("start");

            // -----------------------------------------------------------------------
            // Get permission from TIA Portal
            // -----------------------------------------------------------------------
            build.SetState(tiaOpennessLib.Build.BuildState.WaitingForPermission, this.statusBar);
            // The state and log are updated before the instance is requested, so the user sees the
            // wait.
            build.log.Add("Awaiting permission from TIA Portal... ", true);
            // Only creating the TIA Portal instance is guarded. Its failure sets e.Cancel, so
            // completion takes the cancelled branch, which logs "Build cancelled" and sets
            // Cancelled after the Failed state set here.
            try
            {
                // Waits here until TIA Portal grants or refuses access. Any exception is handled
                // as a refusal.
                system.CreateTiaPortalInstance(showTiaPortalUiDuringBuild);

                //Update building log asynchronously
                build.SetState(tiaOpennessLib.Build.BuildState.Building, this.statusBar);
                // Logged only once the instance exists.
                build.log.Add("Permission granted");

                // Progress
                build.Update("create tia");
            }
            catch (Exception)
            {
                // Marks the run as failed before completion runs its cancelled branch.
                build.SetState(tiaOpennessLib.Build.BuildState.Failed, this.statusBar);
                build.log.Add("Permission denied");

                // Trigger completion with cancel arg TRUE
                e.Cancel = true;
                // Returns before any project work, so none of the steps below run.
                return;
            }

            // There is no catch here. BackgroundWorker hands any exception to
            // worker_RunWorkerCompleted as e.Error, which runs the failed branch after the finally
            // block has disposed TIA Portal.
            try
            {
                // -----------------------------------------------------------------------
                // Create project
                // -----------------------------------------------------------------------
                system.CreateNewProject();

                // Progress
                build.Update("create project");

                // -----------------------------------------------------------------------
                // Create hardware
                // -----------------------------------------------------------------------
                using (ExclusiveAccess exclusiveAccess = system.tiaPortal.ExclusiveAccess("Starting project build..."))
                {
                    // Each Text change updates the message in TIA Portal's exclusive access dialog
                    // for the step that follows.
                    exclusiveAccess.Text = "Creating PLC...";
                    // The PLC is created before the drives, and networking further down expects
                    // both to exist.
                    system.CreatePLC(showTiaPortalUiDuringBuild);

                    // Progress
                    build.Update("create plc");

                    // Creates one drive system for each entry in system.v90.
                    exclusiveAccess.Text = "Creating V90 drive systems...";
                    // Builds every entry in system.v90, including any added or removed on the
                    // hardware page.
                    system.CreateV90Systems(showTiaPortalUiDuringBuild);

                    // Progress
                    build.Update("create v90");

                    // We need to network the plc first.
                    exclusiveAccess.Text = "Networking PLC...";
                    // The flag is true only for TechnologyObject, which the info text says needs
                    // isochronous Profinet.
                    system.NetworkPlc(showTiaPortalUiDuringBuild, v90AxisControlType == Enum.Axis.ControlType.TechnologyObject);

                    // Connects the drives once the PLC side of the network is set up.
                    exclusiveAccess.Text = "Networking V90s...";
                    // Runs after NetworkPlc, which sets up the PLC side first.
                    system.NetworkPlcAndV90s();

                    // Topology links are made after both devices are on the network.
                    exclusiveAccess.Text = "Creating topology connections...";
                    // Uses the same UI setting as the other creation steps.
                    system.ConnectPlcAndV90sInTopologyView(showTiaPortalUiDuringBuild);

                    // progress
                    build.Update("network devices");

                    // Uses the single shared control type, so every drive is built under the same
                    // scheme. Any other control type skips straight to saving.
                    switch (v90AxisControlType)
                    {
                        // The technology object path: objects are created, then configured, then
                        // given control function blocks.
                        case Enum.Axis.ControlType.TechnologyObject:
                            // progress
                            exclusiveAccess.Text = "Creating technology objects...";
                            // The objects are created for tiaPortalVersion before they are
                            // configured.
                            system.CreateV90TechnologyObjects(tiaPortalVersion);

                            // progress
                            build.Update("create technology objects");

                            // Configure the technology objects seeing as we dont have a default config file for V90 TO's
                            // Progress
                            exclusiveAccess.Text = "Configuring technology objects...";
                            // Runs after the objects exist and before their function blocks are
                            // made.
                            system.ConfigureV90TechnologyObjects();
                            build.Update("configure technology objects");

                            // Create function blocks
                            exclusiveAccess.Text = "Creating function blocks for control of technology objects...";
                            // Uses the stored preference for the demo HMI mapping function.
                            system.CreateV90TechnologyObjectFunctionBlocks(tiaPortalVersion, includeDemoRigHmiMappingFunction);

                            // Progress
                            build.Update("create TO function blocks");
                            break;
                        // The GSD path: drives marked isGsd are configured, then library function
                        // blocks are added.
                        case Enum.Axis.ControlType.FunctionBlock: // GSD Control
                            exclusiveAccess.Text = "Configuring drive GSD objects...";
                            // Configures the drive GSD objects before the library function blocks
                            // are added.
                            system.ConfigureV90Gsds();

                            // Progress
                            build.Update("configure drive gsd");

                            exclusiveAccess.Text = "Creating function blocks for control of technology objects...";
                            // The dialog text repeats the technology object wording, but this path
                            // adds library function blocks for the drives.
                            system.AddAndConfigureV90DriveLibFunctionBlocks();

                            // Progress
                            build.Update("create function blocks");
                            break;
                    }
                    // -----------------------------------------------------------------------
                    // Save project
                    // -----------------------------------------------------------------------
                    exclusiveAccess.Text = "Saving project...";
                    // Saved while exclusive access is still held.
                    system.project.SaveProject();

                    // Progress
                    build.Update("save project");

                    // With the UI visible, the project stays open for the user. When hidden, it is
                    // closed, and completion shows the open-project button.
                    if (showTiaPortalUiDuringBuild == false)
                    {
                        // Closes the saved project before TIA Portal is disposed in the finally
                        // block.
                        system.project.CloseProject();

                        // progress
                        build.Update("close project");
                    }
               
                }
            }
            finally
            {
                // Runs whether the steps above returned normally or threw, so a failed build
                // leaves no TIA Portal instance behind.
                system.DisposeTIAPortalInstance();
            }

            // Progress
            build.Update("dispose tia");
        }


        // ---------------------------------------------------------------------------
        // BUILD TASK COMPLETION
        // ---------------------------------------------------------------------------
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown.
            if (e.Error != null)
            {
                // The exception's message is logged first, then the closing line.
                build.log.Add(e.Error.Message);
                build.log.AddWithEndOfSection("Build failed");

                // The error style marks the failure on the progress bar.
                progressBarStyle = "ProgressBarError";
                
                // Failed is set here for exceptions from project creation onward. A refused
                // permission instead ends in the cancelled branch.
                build.SetState(tiaOpennessLib.Build.BuildState.Failed, this.statusBar);

                // Writes a log file into the project folder only if that preference is on.
                if (createLogFileOnBuildError)
                    build.log.CreateLogFile(system.project.name, system.project.path);
            }
            else if (e.Cancelled || build.bgWorker.CancellationPending)
            {
                // Reached after a refused permission, where e.Cancel was set, or when cancellation
                // was requested on the worker.
                build.log.AddWithEndOfSection("Build cancelled");

                // The cancelled style marks the run on the progress bar.
                progressBarStyle = "ProgressBarCancelled";
                // Replaces the Failed state set in worker_DoWork when permission was refused.
                build.SetState(tiaOpennessLib.Build.BuildState.Cancelled, this.statusBar);

                // Writes a log file only if the cancel preference is on.
                if (createLogFileOnBuildCancel)
                    build.log.CreateLogFile(system.project.name, system.project.path);
            }
            else
            {
                // Add break line to end of messages in log to show job completion
                build.log.AddWithEndOfSection("Build complete");
                // Reached only when worker_DoWork finished with no exception and no cancellation.
                build.SetState(tiaOpennessLib.Build.BuildState.Complete, this.statusBar);

                // Writes a log file only if the success preference is on.
                if (createLogFileOnBuildSuccess)
                    build.log.CreateLogFile(system.project.name, system.project.path);

                // Enable the open project button on the page
                if (showTiaPortalUiDuringBuild == false)
                    openProjectButtonVisibility = true;
            }
        }
    }
}
