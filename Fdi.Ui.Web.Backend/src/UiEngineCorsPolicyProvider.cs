/*
 * Exposes the default provider's CORS options so policies can be added after startup, as Server
 * does.
 */
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.Options;


namespace Fdi.Ui.Web.Backend
{
	public class UiEngineCorsPolicyProvider : DefaultCorsPolicyProvider
	{
		public CorsOptions Options { get; }

		public UiEngineCorsPolicyProvider(IOptions<CorsOptions> options) : base(options)
		{
			Options = options.Value;
		}
	}
}
