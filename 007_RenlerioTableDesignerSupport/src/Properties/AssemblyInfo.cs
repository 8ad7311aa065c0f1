// The generators, the dependency map and other internals are tested from Renlerio.TableDesigner.Support.Tests.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Renlerio.TableDesigner.Support.Tests")]
