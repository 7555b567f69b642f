using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SxSMmTests")]
