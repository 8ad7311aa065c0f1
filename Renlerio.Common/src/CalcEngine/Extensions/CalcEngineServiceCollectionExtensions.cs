using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Renlerio.CalcEngine.Formulas.Parsing;

namespace Renlerio.CalcEngine.Extensions
{
    [CLSCompliant(false)]
    public static class CalcEngineServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the formula parser (one for all) and the calculation engine (a new one for each
        /// request, since each is initialized for one series). Registrations made before are kept.
        /// </summary>
        public static IServiceCollection AddCalcEngine(this IServiceCollection services, IConfiguration configuration)
        {
            if (services == null) throw new ArgumentNullException(nameof(services));
            services.TryAddSingleton<IFormulaParser, FormulaParser>();
            services.TryAddTransient<ICalculationEngine, CalculationEngine>();
            return services;
        }
    }
}
