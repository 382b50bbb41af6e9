/*
 * Runs an ASP.NET Core Kestrel host on a thread-pool task and gives it the caller's service
 * instances as singletons. The returned task completes once the host reports that it has started,
 * not when it stops, and its result is the first listening address. At that point the "fdiCors"
 * policy is added, with that address as its only allowed origin, to the CORS provider that Startup
 * registers. Cancellation cancels the returned task and stops the host. An exception while the
 * host is built or run is traced and then faults the task.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Fdi.Frame;
using Fdi.Ui.Web.Backend.Configuration;

using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;


namespace Fdi.Ui.Web.Backend
{
	using Services;
	using System.Diagnostics;
	using System.IO;
	using System.Net;

    public class Server
	{
		readonly IUipTasks _uipTasks;

		readonly IDataChangeCallbackSource _dataChangeCallbackSource;

		readonly JsonRpcService _jsonRpcService;

		readonly IMessageBoxService _messageBoxService;

		readonly IProgressBarService _progressBarService;

		readonly IBasePropertyServices _basePropertyServices;

		readonly ITrace _trace;
		private readonly IWebRequestIdCollection _webReqeustCollection;

		public Server(IUipTasks uipTasks,
			IDataChangeCallbackSource dataChangeCallbackSource,
			JsonRpcService jsonRpcService,
			IMessageBoxService messageBoxService,
			IProgressBarService progressBarService,
			IBasePropertyServices basePropertyServices,
			ITrace trace,
			IWebRequestIdCollection webReqeustCollection)
		{
			_uipTasks = uipTasks;
			_dataChangeCallbackSource = dataChangeCallbackSource;
			_jsonRpcService = jsonRpcService;
			_messageBoxService = messageBoxService;
			_progressBarService = progressBarService;
			_basePropertyServices = basePropertyServices;
			_trace = trace;
			_webReqeustCollection = webReqeustCollection;
		}

		/// <summary>
		/// The host keeps running after the returned task completes and is stopped only through
		/// cancellationToken.
		/// </summary>
		public Task<string> StartOnBackgroundTaskAsync(UipWebConfiguration uipWebConfiguration,
			CancellationToken cancellationToken)
		{
			var taskCompletionSource = new TaskCompletionSource<string>();
			// If the token fires before the host starts, the task ends as cancelled;
			// TrySetCanceled does not throw when the task has already completed.
			cancellationToken.Register(() => { taskCompletionSource.TrySetCanceled(); });

			Task.Run(async () =>
			{
				try
				{
					var host = WebHost.CreateDefaultBuilder()
						.ConfigureServices(service =>
						{
							// The instances passed to the constructor are registered as they are,
							// so controllers and middleware share state with the rest of the
							// application.
							service.AddSingleton(uipWebConfiguration);

							service.AddSingleton(_uipTasks);
							service.AddSingleton(_dataChangeCallbackSource);
							service.AddSingleton(_jsonRpcService);
							service.AddSingleton(_messageBoxService);
							service.AddSingleton(_progressBarService);
							service.AddSingleton(_basePropertyServices);
							service.AddSingleton(_trace);
							service.AddSingleton(_webReqeustCollection);

						})
						.UseStartup<Startup>()
						.UseKestrel(options =>
						{
							// Listens only on the loopback interface, so only local clients can
							// connect on the configured port.
							options.Listen(IPAddress.Loopback, uipWebConfiguration.Port);
						})
						.UseEnvironment(uipWebConfiguration.Environment);

					// No web root is set in the "UnitTest" environment; Startup likewise skips
					// static file serving there.
					if (uipWebConfiguration.Environment != "UnitTest")
					{
						var uipDirectory = new FileInfo(uipWebConfiguration.UipHtmlPath).Directory.FullName;
						host.UseWebRoot(uipDirectory);
					}
					var build = host.Build();

					// ApplicationStarted fires once the server is listening, so the bound
					// addresses can be read in the callback; it is registered before RunAsync so
					// the event is not missed.
					var token = build.Services.GetService<IApplicationLifetime>().ApplicationStarted;
					token.Register(() =>
					{
						RunTaskCompleted(build, taskCompletionSource);
					});

					// RunAsync returns only when the host shuts down, which happens when
					// cancellationToken is cancelled.
					await build.RunAsync(cancellationToken);
				}
				catch (Exception ex)
				{
					if (Debugger.IsAttached)
					{
						Debugger.Break();
					}

					_trace.TraceEvent(TraceEventTypes.Error, "Fdi.Uip.Web.Server", ex.ToString());
					taskCompletionSource.SetException(ex);
				}

			});

			return taskCompletionSource.Task;
		}

		/// <summary>
		/// Adds the CORS policy after startup because the allowed origin is the server's own bound
		/// address, which is known only then. The cast requires the provider registered by Startup
		/// and throws if another provider is in place.
		/// </summary>
		private void RunTaskCompleted(IWebHost host, TaskCompletionSource<string> serverRunTask)
		{
			var firstAdress = host.ServerFeatures.Get<IServerAddressesFeature>();
			var serverAddress = firstAdress.Addresses.FirstOrDefault()?.ToString();
			var corsConfiguration = (UiEngineCorsPolicyProvider)host.Services.GetService<ICorsPolicyProvider>();
			corsConfiguration.Options.AddPolicy("fdiCors", policy =>
			{
				policy.AllowAnyMethod()
					.WithExposedHeaders("Access-Control-Allow-Origin")
					.WithHeaders("accept", "content-type", "origin", "transactionId", "methodName")
					.WithOrigins(serverAddress);
			});

			// Completes the task returned by StartOnBackgroundTaskAsync with the server address.
			serverRunTask.SetResult(serverAddress);
		}
	}
}
