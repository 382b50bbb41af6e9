using System.Diagnostics;

using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Adaptions
{
   /// <summary>
   /// Holds runtime information about the host. Sometimes it also will be referenced by other host components. So make it not writable at all during runtime or write thread save!
   /// </summary>
   internal sealed class HostRuntimeInformation : DtmAdapterServiceComponent
   {
      /// <summary>
      /// Increments without Interlocked, so instances built at the same time on different threads
      /// could get the same InstanceId.
      /// </summary>
      private static int _s_InstanceCounter;

      internal readonly ExceptionsHandler ExceptionsHandler;
      public readonly FrameApplicationInformation FrameApplicationInformation;
      public readonly int GUIThreadId;
      public readonly int InstanceId;


      public HostRuntimeInformation(IDtmAdapterEnvironment env, int GUIThreadId)
         : base(env)
      {
         this.InstanceId = _s_InstanceCounter++;

         this.ExceptionsHandler = new ExceptionsHandler(env);

         Process process = Process.GetCurrentProcess();

         // Identifies the host by the main module's file name and file version.
         FrameApplicationInformation bootInfo = new FrameApplicationInformation(
                  process.MainModule.FileVersionInfo.FileName,
                  process.MainModule.FileVersionInfo.FileVersion
         );

         // The boot information is passed through the test environment, which may replace it.
         this.FrameApplicationInformation = DtmAdapterTestEnvironment.GetFrameApplicationInformation((bootInfo));

         this.GUIThreadId = GUIThreadId;
      }

      public DtmReference DtmReference
      {
         set;
         get;
      }

      public string XmlSchemaPath
      {
         set;
         get;
      }
   }
}
