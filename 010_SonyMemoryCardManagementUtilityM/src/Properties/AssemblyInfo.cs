using System.Runtime.CompilerServices;

// The tests reach the drive checker's media list.
[assembly: InternalsVisibleTo("SxSMmTests")]
