// Stands in for the game engine (UnityEngine): lets the host (stubs/Player) drive the frame loop,
// the scripted input and the GUI record; the tests read the same state.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Player" )]
[assembly: InternalsVisibleTo( "Game.Tests" )]
