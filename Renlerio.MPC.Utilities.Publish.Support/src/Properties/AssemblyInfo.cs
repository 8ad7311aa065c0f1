[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Renlerio.MPC.Utilities.Publish.Support.Tests")]
