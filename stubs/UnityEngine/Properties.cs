// Stands in for the game engine (UnityEngine): lets the host (stubs/Player) drive the frame loop,
// the scripted input and the GUI record.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Player" )]
