// The generators, the dependency map and other internals are tested from Renlerio.TableDesigner.Support.Tests.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Renlerio.TableDesigner.Support.Tests")]
// The publisher stages and creates the published tables with the internal SqlGenerator and table-name builder.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Renlerio.MPC.Utilities.Publish.Support")]
// The tabledesigner example prints the DDL that SqlGenerator builds for a new list's table and view.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Renlerio.Examples")]
