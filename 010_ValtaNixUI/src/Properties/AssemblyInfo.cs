using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ValtaNix.UI.Tests")]
