/*
 * Holds one application-wide dependency injection container, built once by Initialize from an
 * empty configuration. During a request it hands out a per-request scope stored in
 * HttpContext.Items; with no active request it hands out the root provider. Initialize must run
 * before Current is read.
 */
using System;
using Renlerio.Common.Configuration;
using Renlerio.MPC.Common.Utility;
using Renlerio.CalcEngine.Extensions;
using Renlerio.MPC.Common.CalcEngine;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Serilog;
using System.Net.Http;
using System.Web;

namespace Renlerio.MPC.Common.StateManagement
{
	public class MasterServiceProvider
	{
		private const string MasterServiceProviderKey = "MasterServiceProvider";
		private static IServiceProvider _applicationServiceProvider;

		public static IServiceProvider Current
		{
			get
			{
				IServiceProvider serviceProvider;
				if (HttpContext.Current != null)
				{
					serviceProvider = HttpContext.Current.Items[MasterServiceProviderKey] as IServiceProvider;
					// The first read in a request creates the scope and stores it, so later reads
					// in the same request get the same scoped services.
					if (serviceProvider == null)
					{
						serviceProvider = (IServiceProvider)_applicationServiceProvider.CreateScope();
						HttpContext.Current.Items[MasterServiceProviderKey] = serviceProvider;
					}
				}
				else
				{
					serviceProvider = _applicationServiceProvider;
				}

				return serviceProvider;
			}
		}

		public static void Initialize()
		{
			if (_applicationServiceProvider != null)
				return;

			var configuration = new ConfigurationBuilder().Build();
			var services = new ServiceCollection();

			ConfigureServices(services, configuration);
			_applicationServiceProvider = services.BuildServiceProvider();
		}

		private static void ConfigureServices(ServiceCollection services, IConfiguration configuration)
		{
			// Perf-measure mode silences logging entirely. Otherwise microservice logging is used,
			// unless the first-party calc engine or Spew is on, in which case Debug-level console
			// and debug-output logging is added.
			if (!WebConfiguratorSettings.PerfMeasureIsEnabled)
			{
				if (!CalcEngineSettings.UseFirstPartyCalcEngine && !Spew.IsOn)
					services.TryAddMicroserviceLogging(configuration, null);
				else
				{
					services.AddLogging(options =>
					{
						options.SetMinimumLevel(LogLevel.Debug);
						options.AddConsole();
						options.AddDebug();
					});
				}
			}
			else
			{
				services.AddLogging(options => { options.SetMinimumLevel(LogLevel.None); });
			}

			services.AddCalcEngine(configuration);
		}
	}
}
