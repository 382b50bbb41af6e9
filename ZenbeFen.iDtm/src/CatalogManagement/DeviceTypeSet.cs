/*
 * Plain data containers describing device types in the DTM catalog, nested in one static class so
 * callers name them DeviceTypeSet.DeviceType, DeviceTypeSet.Uip and so on. A DeviceType is the
 * root: it owns lists of communication interfaces, revision strings, documents and UIPs, and each
 * Uip owns its variants and an Assembly path pair. The types hold no logic beyond default
 * initialization; whatever code fills them decides what the values mean.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Common;
using System.Diagnostics.CodeAnalysis;


namespace ZenbeFen.iDtm.CatalogManagement
{
    [ExcludeFromCodeCoverage]
    public static class DeviceTypeSet
    {
        public sealed class DeviceType
        {
            /// <summary>
            /// Only four list properties start empty here; DeviceRevisionOrigins,
            /// DeviceRevisionVersions and SupportedUips stay null until assigned, so code reading
            /// those three must check for null.
            /// </summary>
            public DeviceType()
            {
                CommunicationInterfaces = new List<CommunicationInterface>();
                DeviceRevisions = new List<string>();
                Documents = new List<Document>();
                Uips = new List<Uip>();
            }

            public int DeviceTypeCode { get; set; }

            public bool DeviceTypeCodeValid{ get; set; }

            public bool ManufacturerCodeValid { get; set; }

            public int ManufacturerCode { get; set; }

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

            public List<string> DeviceRevisionOrigins { get; set; }

            /// <summary>
            /// Versions are kept in their own list, apart from the DeviceRevisions strings, rather
            /// than as DeviceRevision objects.
            /// </summary>
            public List<Version> DeviceRevisionVersions { get; set; }

            public List<SupportedUip> SupportedUips { get; set;  }
        }

	    
        /// <summary>
        /// Pairs a revision string with a Version; DeviceType itself does not reference this class.
        /// </summary>
        public sealed class DeviceRevision
        {
            public string Revision { get; set; }

            public Version Version { get; set; }

            public DeviceRevision()
            {
                
            }
        }
        
        public sealed class SupportedUip
        {
            public string UipGuid { get; set; }

            public string Name { get; set; }
            
            public bool Optional { get; set; }

            /// <summary>
            /// Held as a string, unlike the Version-typed Uip.Version.
            /// </summary>
            public string Version { get; set; }

	        public SupportedUip()
            {}
        }

	    public sealed class CommunicationInterface
	    {
			public string Profile { get; set; }

			public string Version { get; set; }

			public string DeviceType { get; set; }

            public CommunicationInterface()
            {
                
            }
        }

        public sealed class Document
        {
            public string Id { get; set; }

			public string DocumentType { get; set; }

			public string FileName { get; set; }

            /// <summary>
            /// Not initialized, so a new Document reports DocumentSource.Unknown, the enum's zero
            /// value.
            /// </summary>
            public PackageManagement.DocumentSource DocumentSource { get; set; }

            public Document()
            {}
        }

        public sealed class Uip
        {
			public string Id { get; set; }
			
			public string Name { get; set; }
			
			/// <summary>
			/// Starts as an empty list, so a new Uip has no null variant collection unless one is
			/// assigned.
			/// </summary>
			public ICollection<UipVariant> UipVariants { get; set; } = new List<UipVariant>();

            /// <summary>
            /// Refers to the nested Assembly class below, a relative and absolute path pair, not
            /// System.Reflection.Assembly.
            /// </summary>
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
