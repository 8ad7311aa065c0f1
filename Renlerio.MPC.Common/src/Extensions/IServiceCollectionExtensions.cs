/*
 * Registers two services from configuration and returns the same collection so calls can chain.
 * One is a progress reporter, chosen by whether a hub URL is configured. The other is a string
 * encryptor; when no encryption keys are configured, a placeholder key entry is written into the
 * configuration first.
 */
using Renlerio.Core.Encryption;
using Renlerio.Core.Extensions;
using Renlerio.Core.Rest.Extensions;
using Renlerio.Core.Rest.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;

namespace Renlerio.MPC.Common.Extensions
{
    public static class IServiceCollectionExtensions
    {
        public static IServiceCollection AddConfiguredProgressReporter(this IServiceCollection services, IConfiguration configuration)
        {
            var options = configuration.GetFromSection<HubProgressReporterOptions>();
            // A null, empty or whitespace-only hub URL falls back to the console reporter.
            if (!string.IsNullOrWhiteSpace(options.HubUrl))
            {
                services.AddHubProgressReporter(configuration);
            }
            else
            {
                services.AddConsoleProgressReporter();
            }

            return services;
        }

        public static IServiceCollection AddConfiguredStringEncryptor(this IServiceCollection services, IConfiguration configuration)
        {
            var options = configuration.GetFromSection<StringEncryptorOptions>();
            // Covers both a missing key list and an empty one.
            if (options.EncryptionKeys is null || !options.EncryptionKeys.Any())
            {
                var sectionName = configuration.GetSectionNameFor<StringEncryptorOptions>();
                // Writes entry 0 of the key list into the live configuration under the options'
                // own section name. This must happen before AddStringEncryptor is given the
                // configuration below, so that at least one key entry is present.
                configuration[$"{sectionName}:{nameof(StringEncryptorOptions.EncryptionKeys)}:0:{nameof(EncryptionKey.Id)}"] = Guid.Empty.ToString();
                configuration[$"{sectionName}:{nameof(StringEncryptorOptions.EncryptionKeys)}:0:{nameof(EncryptionKey.Value)}"] = "ENCRYPTION_KEY_PLACEHOLDER";
            }

            services.AddStringEncryptor(configuration);

            return services;
        }
    }
}
