using System;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Renlerio.MPC.Common.StateManagement
{
	internal static class MicroserviceLoggingExtensions
	{
		/// <summary>
		/// Adds the logging the calc engine service writes through: console output with the levels of
		/// the configuration's "Logging" section, then whatever configure adds (null for nothing). A
		/// logging registration made before is kept.
		/// </summary>
		public static IServiceCollection TryAddMicroserviceLogging(this IServiceCollection services, IConfiguration configuration, Action<ILoggingBuilder> configure)
		{
			if (services.Any(d => d.ServiceType == typeof(ILoggerFactory)))
				return services;

			return services.AddLogging(builder =>
			{
				builder.AddConfiguration(configuration.GetSection("Logging"));
				builder.AddConsole();
				configure?.Invoke(builder);
			});
		}
	}
}
