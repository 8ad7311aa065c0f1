// 001's EffectiveSeriesModelConstraints reads its series filter, price-list model count and variant count through the internal EffectiveSeriesModelConstraintsDataService.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Renlerio.MPC.Common")]
