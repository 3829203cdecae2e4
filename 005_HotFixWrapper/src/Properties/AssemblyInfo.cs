using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("HotFixWrapper.Tests")]
