/*
 * Describes one device type in memory, together with its communication interfaces, revisions,
 * documents and Uip entries with their variants and assembly paths. The classes only store values
 * and have no behavior. A DeviceType instance owns its lists. The nested classes are reached
 * through those lists and through Uip.Assembly and Uip.UipVariants.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer
{
    using System;
    using System.Collections.Generic;
    using FdiDtm.Common;

    public static class DeviceTypeSet
    {
        public sealed class DeviceType
        {
            /// <summary>
            /// Creates four of the lists so callers can add to them at once; DeviceRevisionOrigins
            /// and DeviceRevisionVersions are not created here and stay null until assigned.
            /// </summary>
            public DeviceType()
            {
                this.CommunicationInterfaces = new List<CommunicationInterface>();
                this.DeviceRevisions = new List<string>();
                this.Documents = new List<Document>();
                this.Uips = new List<Uip>();
            }

            public string DeploymentLocation { get; set; }

            public string EddFilePath { get; set; }

            public List<CommunicationInterface> CommunicationInterfaces { get; set; }

            public List<string> DeviceRevisions { get; set; }

            public List<Document> Documents { get; set; }

            public List<Uip> Uips { get; set; }

            public string Id { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// A plain DateTime, unlike the nullable Tables.DeviceType.Columns.DeviceTypeDate, so
            /// an unset date reads as DateTime's default value.
            /// </summary>
            public DateTime Date { get; set; }

            public string Classification { get; set; }

            public string DeploymentPath { get; set; }

            public int DeviceTypeCode { get; set; }

            public List<string> DeviceRevisionOrigins { get; set; }
        
            public List<Version> DeviceRevisionVersions { get; set; }

            public bool DeviceTypeCodeValid { get; set; }

            public bool ManufacturerCodeValid { get; set; }

            public int ManufacturerCode { get; set; }
        }

        /// <summary>
        /// Pairs a revision string with a Version; DeviceType keeps the same data in the separate
        /// DeviceRevisions and DeviceRevisionVersions lists instead.
        /// </summary>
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
            /// Starts as an empty list, so enumerating UipVariants on a new Uip yields nothing
            /// instead of throwing.
            /// </summary>
            public ICollection<DeviceTypeSet.UipVariant> UipVariants { get; set; } = new List<UipVariant>();

            public string Id { get; set; }

            public string Name { get; set; }

            public Assembly Assembly { get; set; }

            public string SystemLabel { get; set; }

            public bool IsRestricted { get; set; }

            public string Style { get; set; }

            public Version Version { get; set; }
      
            public Version FdiVersionSupported { get; set; }
        
            public string CpuInformation { get; set; }
      
            public string Runtime { get; set; }
    
            public string OriginalFileName { get; set; }

            public string Information { get; set; }
        }

        public sealed class UipVariant
        {
            public Platform PlatformId { get; set; }

            public Version Version { get; set; }
        }

        public sealed class Assembly
        {
            public string RelativePath { get; set; }

            public string AbsolutePath { get; set; }
        }
    }
}
