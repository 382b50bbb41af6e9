/*
 * Plain property containers that describe a catalogued device type: its interfaces, revisions,
 * documents and user interface plug-ins, with their assemblies and platform variants. The types
 * hold no logic; the constructors only start some collections empty so callers can add to them
 * without null checks.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.idtm.PackageManagement;


namespace ZenbeFen.idtm.CatalogManagement
{
    public static class DeviceTypeSet
    {
        public sealed class DeviceType
        {
            /// <summary>
            /// Only these four lists are created here; DeviceRevisionOrigins and
            /// DeviceRevisionVersions start null and must be assigned before use.
            /// </summary>
            public DeviceType()
            {
                CommunicationInterfaces = new List<CommunicationInterface>();
                DeviceRevisions = new List<string>();
                Documents = new List<Document>();
                Uips = new List<Uip>();
            }

            public string DeploymentLocation { get; set; }
            public string EddFilePath { get; set; }

            public List<CommunicationInterface> CommunicationInterfaces { get; set; }
            public List<string> DeviceRevisions { get; set; }
            public List<Document> Documents { get; set; }
            public List<Uip> Uips { get; set; }

            public string Id { get; set; }
            public string Name { get; set; }
            public DateTime Date { get; set; }
            public string Classification { get; set; }
            public string DeploymentPath { get; set; }

            /// <summary>
            /// The int codes default to 0 and their Valid flags to false; nothing here keeps a code
            /// and its flag in step, so whoever sets one must set the other.
            /// </summary>
            public int DeviceTypeCode { get; set; }

            public List<string> DeviceRevisionOrigins { get; set; }
            public List<Version> DeviceRevisionVersions { get; set; }

            public bool DeviceTypeCodeValid { get; set; }
            public bool ManufacturerCodeValid { get; set; }
            public int ManufacturerCode { get; set; }
        }

        public sealed class DeviceRevision
        {
            public string Revision { get; set; }

            public Version Version { get; set; }
        }

        public sealed class CommunicationInterface
        {
            public string Profile { get; set; }
            public string Version { get; set; }
            public string DeviceType { get; set; }
        }

        public sealed class Document
        {
            public string Id { get; set; }
            public string DocumentType { get; set; }
            public string FileName { get; set; }
            public DocumentSource DocumentSource { get; set; }
        }

        public sealed class Uip
        {
            /// <summary>
            /// Only UipVariants starts as an empty list; Assembly, Version and FdiVersionSupported
            /// stay null until assigned.
            /// </summary>
            public Uip()
            {
                UipVariants = new List<UipVariant>();
            }

            public string Id { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Refers to the nested Assembly class below, not System.Reflection.Assembly, which
            /// this file does not import.
            /// </summary>
            public Assembly Assembly { get; set; }

            public string SystemLabel { set; get; }
            public bool IsRestricted { set; get; }

            public string Style { set; get; }

            public ICollection<UipVariant> UipVariants { get; set; }

            public Version Version { get; set; }
            public Version FdiVersionSupported { get; set; }
            public string CpuInformation { get; set; }
            public string Runtime { get; set; }

            public string OriginalFileName { get; set; }

            public string Information { get; set; }
        }

        public sealed class UipVariant
        {
            public Version Version { get; set; }

            /// <summary>
            /// Uses the package Platform enum, whose default value is Workstation, so a variant
            /// whose platform is never set reads as Workstation.
            /// </summary>
            public ZenbeFen.FdiDtm.Common.Platform PlatformId { get; set; }
        }


        /// <summary>
        /// Holds a relative and an absolute path side by side; nothing here derives one from the
        /// other, so both must be set consistently.
        /// </summary>
        public sealed class Assembly
        {
            public string RelativePath { get; set; }
            public string AbsolutePath { get; set; }
        }
    }
}
