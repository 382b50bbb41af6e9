/*
 * Configures the services and the request pipeline for the host that Server builds. MVC is set up
 * with every converter from BaseConverter, and the CORS provider is registered as a singleton so
 * Server can add "fdiCors" to it later. The subscription and UIP-handle maps are singletons. The
 * pipeline runs, in order: the exception-handling middleware, an optional CSP header and static
 * files (skipped in "UnitTest"). It then runs CORS, security, logging, web sockets, JSON-RPC and
 * MVC.
 */
using System;
using System.IO;

using Fdi.Ui.Web.Backend.Configuration;
using Fdi.Ui.Web.Backend.Converters;
using Fdi.Ui.Web.Backend.Middleware;
using Fdi.Ui.Web.Backend.Services;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Newtonsoft.Json;


namespace Fdi.Ui.Web.Backend
{
	using Microsoft.Extensions.FileProviders;
	using System.Reflection;

    public class Startup
	{
		public Startup()
		{
		}
		public void ConfigureServices(IServiceCollection services)
		{
			// The FDI data values carry no validation rules; under Mono, walking into them fails on
			// DataValue<T>.Value hiding DataValue.Value (ambiguous property), so they are not walked.
			services.AddMvc(options => options.ModelMetadataDetailsProviders.Add(
					new SuppressChildValidationMetadataProvider(typeof(Fdi.DataTypes.DataValue))))
				.AddJsonOptions(setup =>
				{
					// Every converter in BaseConverter.AllConverters is added to the MVC JSON
					// serializer settings.
					foreach (var converter in BaseConverter.AllConverters)
					{
						setup.SerializerSettings.Converters.Add(converter);
					}
				});

			// A singleton, so the instance that Server casts and adds "fdiCors" to is the same one
			// that answers requests.
			services.AddSingleton<ICorsPolicyProvider, UiEngineCorsPolicyProvider>();

			services.AddScoped<JsonRpcMiddleware>();
			services.AddScoped<LoggingMiddleware>();
			
			// Singletons, so web subscription, monitored-item and UIP handle ids stay valid across
			// requests.
			services.AddSingleton<IFdiSubscriptionManagerService, FdiSubscriptionManagerService>();
			services.AddSingleton<IOpenedUipMappings, OpenedUipMappings>();
		}

		public void Configure(IApplicationBuilder app,
			ILoggerFactory loggerFactory, 
			IHostingEnvironment env,
			UipWebConfiguration uipWebConfiguration)
		{
			if (env.IsDevelopment())
			{
				app.UseDeveloperExceptionPage();
			}

			// Registered before the other middleware so it wraps everything that runs after it.
			app.UseMiddleware<FdiWebExceptionHandlerMiddleware>();

			// The CSP header is added unless DisableContentSecurityPolicy is explicitly true; null
			// counts as enabled.
			if (!(uipWebConfiguration.DisableContentSecurityPolicy.HasValue &&
				uipWebConfiguration.DisableContentSecurityPolicy.Value))
			{
				app.Use(async (context, next) =>
				{
					context.Response.Headers.Add("Content-Security-Policy", "default-src 'self'; connect-src 'self' ws://localhost:*; style-src 'self' 'unsafe-inline'");
					await next();
				});
			}

			if (uipWebConfiguration.Environment != "UnitTest")
			{
				var uipHtmlPath = new FileInfo(uipWebConfiguration.UipHtmlPath).Name;
				var opt = new DefaultFilesOptions();
				opt.DefaultFileNames.Clear();
				opt.DefaultFileNames.Add(uipHtmlPath);
				app.UseDefaultFiles(opt);

				var staticFileOptions = new StaticFileOptions()
				{
					ContentTypeProvider = new FileExtensionContentTypeProvider()
				};

				// A new StaticFileOptions has no FileProvider, so this check fails only when the
				// web root provider is missing.
				if (staticFileOptions.FileProvider == null && env.WebRootFileProvider == null)
				{
					throw new InvalidOperationException("Missing FileProvider.");
				}

				// Serves files embedded in this assembly under "Frontend"; this requires the
				// assembly's embedded file manifest.
				var embeddedProvider = new ManifestEmbeddedFileProvider(GetType().GetTypeInfo().Assembly, "Frontend");
				staticFileOptions.FileProvider = embeddedProvider;


                //File extension mapping
				var extensions = new FileExtensionContentTypeProvider();
                // Maps .wasm to application/wasm so browsers accept WebAssembly files.
                extensions.Mappings[".wasm"] = "application/wasm";
				staticFileOptions.ContentTypeProvider = extensions;
				
				// The order sets precedence. Outside Development, embedded frontend files are
				// tried first and the web root after them. In Development, web root files win over
				// embedded ones.
				if (!env.IsDevelopment())
				{
					app.UseStaticFiles(staticFileOptions);
					app.UseStaticFiles(new StaticFileOptions
					{
						ContentTypeProvider = extensions
					});
		
					app.UseStaticFiles();
				}
				else
				{
					app.UseStaticFiles();
					app.UseStaticFiles(new StaticFileOptions
					{
						ContentTypeProvider = extensions
					});

					app.UseStaticFiles(staticFileOptions);
				}
			}

			// Uses the policy name that Server adds only after the host has started.
			app.UseCors("fdiCors");

			app.UseMiddleware<SecurityMiddleware>();
			app.UseMiddleware<LoggingMiddleware>();
			// Web sockets are enabled before the JSON-RPC middleware so that socket requests are
			// available to it.
			app.UseWebSockets();

			app.UseMiddleware<JsonRpcMiddleware>();

			// Requests that no earlier middleware handled reach the MVC controllers last.
			app.UseMvc();
		}
	}
}
