// The plug-ins' stand-ins reach what the engine keeps to itself, as the real plug-ins do through the engine's API.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Plugins")]
