using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ValtaNix.Service.Tests")]
