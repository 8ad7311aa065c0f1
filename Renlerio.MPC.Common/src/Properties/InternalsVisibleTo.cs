using System.Runtime.CompilerServices;

// The tests drive internal classes (the picker filters, StringCacheEntry's string-list constructor).
[assembly: InternalsVisibleTo("Renlerio.MPC.Common.Tests")]
