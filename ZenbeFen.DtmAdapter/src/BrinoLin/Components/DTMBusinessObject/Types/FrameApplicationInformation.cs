using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using JetBrains.Annotations;
using FdiStandard;

namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types
{
    internal sealed class FrameApplicationInformation
    {
        /// <summary>
        /// Shared fallback used whenever the constructor receives no usable version, so Version is
        /// never null for a constructed instance.
        /// </summary>
        private static Version s_DefaultVersion;
        private static string s_DefaultVersionAsString;

        static FrameApplicationInformation()
        {
            s_DefaultVersionAsString = "0.0.0.0";
            s_DefaultVersion = new Version(s_DefaultVersionAsString);
        }

        /// <summary>
        /// Padding value for version patterns with fewer than four parts, so missing parts must
        /// equal 0 exactly.
        /// </summary>
        private const string StandardVersionNumber = "0";
        private const int NumberOfVersionParts = 4;
        private const char ProcessNameDelimiter = ';';
        private const char VersionPartDelimiter = '.';
        private const string VersionPlaceholder = "*";
        private const char RangeDelimitor = '-';
        private const int EmptyIndex = -1;
        private const int NumberOfRangeParts = 2;
        private const int LowerRange = 0;
        private const int UpperRange = 1;

        /// <summary>
        /// A new dictionary is built on every read. Each value is a ';'-separated list of patterns
        /// in MatchVersion syntax, and "*" accepts any version.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> SupportedFrames
        {
            get
            {
                return new Dictionary<string, string>
                           {
                               { "Pactware", "3.0.1-*;4.1.0-*;3.3.16165.2-*" },
                               { "FieldCare", "*" },
                               { "fdtContainer", "4.0.12.15" },
                               { "dtmInspector", "1.2.*" },
                               { "FieldMate", "1.0.3.*;2.1.9.*" },
                               { "Composer", "*" },
                               { "ABB_800xA", "*" },
                               { "ABB_CBF", "*" },
                               { "Honeywell_FDM", "*" }
                           };
            }
        }

        public readonly string ExecutableFileName;
        public readonly string ProcessName;

        public readonly string RawVersion;

        private readonly Version _Version;

        private string _XmlSchemaPath;

        public string XmlSchemaPath
        {
            get { return _XmlSchemaPath; }

            set { _XmlSchemaPath = value; }
        }

        public Version Version
        {
            get { return _Version; }
        }

        /// <summary>
        /// executableFileName must be non-null and non-empty, while version may be null or empty
        /// and then becomes 0.0.0.0.
        /// </summary>
        public FrameApplicationInformation(string executableFileName, [NotNull] string version)
        {
            DbC.RequireParameterNotNull(this, executableFileName);
            DbC.Require(this, executableFileName != string.Empty, "Value cannot be null.");

            if (string.IsNullOrEmpty(version))
            {
                _Version = s_DefaultVersion;
                RawVersion = s_DefaultVersion.ToString();
            }
            else
            {
                try
                {
                    string converterVersion = version.Replace(',', VersionPartDelimiter);
                    _Version = new Version(converterVersion);
                    RawVersion = converterVersion;
                }
                catch (Exception)
                {
                    _Version = s_DefaultVersion;
                    RawVersion = s_DefaultVersionAsString;
                }
            }
            _XmlSchemaPath = string.Empty;
            ExecutableFileName = executableFileName;
            // Only the file name without its extension is kept, so "App.exe" gives ProcessName
            // "App" and ConvertToName compares against that.
            ProcessName = Path.GetFileNameWithoutExtension(executableFileName);
        }

        /// <summary>
        /// Returns the key suffix after the prefix for the first matching entry. For example, with
        /// process "Foo" and key "FrameApplications.Process.Foo" holding "bar;foo", the result is
        /// "Foo". Hashtable enumeration order decides which key wins when several list the same
        /// process, and no match yields "unknownFrame".
        /// </summary>
        public string ConvertToName(Hashtable dtmBOConfiguration)
        {
            // 1. Get keys with prefix FAPF
            // 2. Split values
            // 3. Compare value to process name
            string name = null;
            //go through configuration until you find the process name
            foreach (string key in dtmBOConfiguration.Keys)
            {
                //select all keys with FAP in the tag
                if (key.StartsWith(FrameApplicationInformation.FrameNames.FrameProcessPrefix))
                {
                    string value = dtmBOConfiguration[key] as string;
                    // Every prefixed key must hold a string value; other keys are never inspected.
                    DbC.Require(this, value != null, String.Concat("Hashtable value of key ", key, " contains no vaild value."));
                    string[] processNames = value.Split(ProcessNameDelimiter);
                    foreach (var pName in processNames)
                    {
                        // The comparison ignores case through ToLower on both sides.
                        if (pName.ToLower() == ProcessName.ToLower())
                        {
                            name = key.Substring(FrameApplicationInformation.FrameNames.FrameProcessPrefix.Length);
                            break;
                        }
                    }
                    // Leaves the outer loop as soon as the inner loop has found a name.
                    if (name != null)
                        break;
                }
            }

            if (name == null)
            {
                name = "unknownFrame";
            }

            return name;
        }

        public bool MatchVersion(string version)
        {
            bool match = false;
            Version myContainerVersion = Version;

            if (myContainerVersion != null)
            {
                // Split received version
                // Version = a.b.c.d
                // _Version = e.f.g.h
                string[] versionNumbers = version.Split(VersionPartDelimiter);
                
                // If one adapter does not provide enaugh data then adjust version from Management File
                if (versionNumbers.Length < NumberOfVersionParts)
                {
                    string[] paddedVersionNumbers = { StandardVersionNumber, StandardVersionNumber, StandardVersionNumber, StandardVersionNumber };
                    for (int i = 0; i < versionNumbers.Length; i++)
                    {
                        paddedVersionNumbers[i] = versionNumbers[i];
                    }
                    versionNumbers = paddedVersionNumbers;
                }

                var containerNumbers = new int[]
                                                    {
                                                        myContainerVersion.Major,
                                                        myContainerVersion.Minor,
                                                        myContainerVersion.Build,
                                                        myContainerVersion.Revision
                                                    };

                // Patterns with more than four parts fail this requirement, because padding only
                // ever lengthens short ones.
                DbC.Require(this, versionNumbers.Length <= NumberOfVersionParts, "Wrong version, use pattern 'a.b.c.d'");

                for (int i = 0; i < containerNumbers.Length && i < versionNumbers.Length; i++)
                {
                    string actualVersionPart = versionNumbers[i];

                    if (actualVersionPart == VersionPlaceholder)
                    {
                        match = true;
                        break;
                    }
                    else
                    {
                        // Check if version number contains range 
                        if (actualVersionPart.IndexOf(RangeDelimitor) != EmptyIndex)
                        {
                            string[] rangeItems = actualVersionPart.Split(RangeDelimitor);
                            DbC.Require(this, rangeItems.Length == NumberOfRangeParts, "Range definition is not correct. use pattern 'a-b'");

                            // The lower bound is inclusive: "2-5" accepts a container part of 2.
                            if (Convert.ToInt32(rangeItems[LowerRange]) > containerNumbers[i])
                            {
                                match = false;
                                break;
                            }
                            else
                            {
                                if (rangeItems[UpperRange] == VersionPlaceholder)
                                {
                                    match = true;
                                    break;
                                }
                                else
                                {
                                    // The upper bound is exclusive: with "2-5", a part of 3
                                    // matches and comparison moves on, while a part of 5 ends with
                                    // false.
                                    if (Convert.ToInt32(rangeItems[UpperRange]) > containerNumbers[i])
                                    {
                                        match = true;
                                        continue;
                                    }
                                    else
                                    {
                                        match = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A part that is not "*", has no '-', and is not an integer makes
                            // Convert.ToInt32 throw, and the exception is not caught here.
                            var fixedVersionNumber = Convert.ToInt32(actualVersionPart);

                            // So we have to check a fixed version number
                            if (fixedVersionNumber == containerNumbers[i])
                            {
                                match = true;
                            }
                            else
                            {
                                match = false;
                                break;
                            }
                        }
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Only the first SupportedFrames entry whose key equals frameName exactly (case-sensitive)
        /// is examined. Its patterns are tried in order until one matches, and an unknown frame
        /// name returns false.
        /// </summary>
        public static bool IsFrameSupported(string frameName, FrameApplicationInformation frameInformation)
        {
            bool supported = false;

            foreach (KeyValuePair<string, string> pair in SupportedFrames)
            {
                if (pair.Key == frameName)
                {
                    foreach (string version in pair.Value.Split(ProcessNameDelimiter))
                    {
                        if (frameInformation.MatchVersion(version))
                        {
                            supported = true;
                            break;
                        }
                    }
                    if (supported)
                        break;
                    // The search ends after the matching key whether or not any of its patterns
                    // matched.
                    break;
                }
            }

            return supported;
        }

        #region Nested type: FrameNames

        /// <summary>
        /// String constants for configuration keys. FrameProcessPrefix is what ConvertToName strips
        /// to produce a logical name.
        /// </summary>
        public abstract class FrameNames
        {
            public const string FrameNamePrefix = "FrameApplications.";
            public const string FrameProcessPrefix = "FrameApplications.Process.";

            #region Nested type: InvariantName

            public abstract class InvariantName
            {
                public const string FieldCare = "FieldCare";
                public const string CPSFrame = "CPSFrame";
                public const string Pactware = "Pactware";
                public const string DTMInspector = "dtmInspector";
                public const string PDM = "PDMProcess";
                public const string FdtContainer = "fdtContainer";
                public const string FieldMate = "FieldMate";
                public const string DCCTestClient = "DCCTestClient";
                public const string Composer = "Composer";
                public const string ABB_800xA = "ABB_800xA";
                public const string ABB_CBF = "ABB_CBF";
                public const string Honeywell_FDM = "Honeywell_FDM";
                public const string Invensys_Archestra = "Invensys_Archestra";
            }

            #endregion

            #region Nested type: ProcessAccessPath

            /// <summary>
            /// Each entry is FrameProcessPrefix followed by the matching InvariantName value.
            /// </summary>
            public abstract class ProcessAccessPath
            {
                public const string FieldCare = "FrameApplications.Process.FieldCare";
                public const string CPSFrame = "FrameApplications.Process.CPSFrame";
                public const string Pactware = "FrameApplications.Process.Pactware";
                public const string DTMInspector = "FrameApplications.Process.dtmInspector";
                public const string PDM = "FrameApplications.Process.PDMProcess";
                public const string FdtContainer = "FrameApplications.Process.fdtContainer";
                public const string FieldMate = "FrameApplications.Process.FieldMate";
                public const string DCCTestClient = "FrameApplications.Process.DCCTestClient";
                public const string Composer = "FrameApplications.Process.Composer";
                public const string ABB_800xA = "FrameApplications.Process.ABB_800xA";
                public const string ABB_CBF = "FrameApplications.Process.ABB_CBF";
                public const string Honeywell_FDM = "FrameApplications.Process.Honeywell_FDM";
                public const string Invensys_Archestra = "FrameApplications.Process.Invensys_Archestra";
            }

            #endregion

            #region Nested type: VersionAccessPath

            /// <summary>
            /// Each entry is FrameNamePrefix followed by the matching InvariantName value, with no
            /// "Process." segment.
            /// </summary>
            public abstract class VersionAccessPath
            {
                public const string FieldCare = "FrameApplications.FieldCare";
                public const string CPSFrame = "FrameApplications.CPSFrame";
                public const string Pactware = "FrameApplications.Pactware";
                public const string DTMInspector = "FrameApplications.dtmInspector";
                public const string PDM = "FrameApplications.PDMProcess";
                public const string FdtContainer = "FrameApplications.fdtContainer";
                public const string FieldMate = "FrameApplications.FieldMate";
                public const string DCCTestClient = "FrameApplications.DCCTestClient";
                public const string Composer = "FrameApplications.Composer";
                public const string ABB_800xA = "FrameApplications.ABB_800xA";
                public const string ABB_CBF = "FrameApplications.ABB_CBF";
                public const string Honeywell_FDM = "FrameApplications.Honeywell_FDM";
                public const string Invensys_Archestra = "FrameApplications.Invensys_Archestra";
            }

            #endregion
        }

        #endregion
    }
}
