/*
 * Holds six user-scoped settings that ApplicationSettingsBase stores per user and reads back on
 * later runs; each property reads and writes the base indexer under its own name.
 */
using System.Configuration;

namespace VELMETIX.Properties
{
    /// <summary>
    /// The user's settings, saved between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so calls from several threads are
        /// serialized; values reach disk only when Save is called on it.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The default text is parsed into the property's type when the user has no saved value, so
        /// these flags start false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool showProjectBuild
        {
            // The key comes from nameof, so renaming a property renames its stored key, and values
            // saved earlier stop being read.
            get { return (bool)this[nameof(showProjectBuild)]; }
            set { this[nameof(showProjectBuild)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string defaultProjectLocation
        {
            get { return (string)this[nameof(defaultProjectLocation)]; }
            set { this[nameof(defaultProjectLocation)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool createLogFileOnBuildSuccess
        {
            get { return (bool)this[nameof(createLogFileOnBuildSuccess)]; }
            set { this[nameof(createLogFileOnBuildSuccess)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool createLogFileOnBuildCancel
        {
            get { return (bool)this[nameof(createLogFileOnBuildCancel)]; }
            set { this[nameof(createLogFileOnBuildCancel)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool createLogFileOnBuildError
        {
            get { return (bool)this[nameof(createLogFileOnBuildError)]; }
            set { this[nameof(createLogFileOnBuildError)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool includeDemoRigHmiMappingFunction
        {
            get { return (bool)this[nameof(includeDemoRigHmiMappingFunction)]; }
            set { this[nameof(includeDemoRigHmiMappingFunction)] = value; }
        }
    }
}
