// Stand-in: namespaces that the game's files import but take nothing from. Declared empty, once,
// so that their using directives resolve.
namespace Lidgren.Network { }
namespace Zenmevel.HyperSpace.Navigation { }
namespace Zenmevel.HyperSpace.Main { }
namespace Zenmevel.HyperSpace.ForPlayingActiveGames { }
namespace Zenmevel.HyperSpace.Colony { }
namespace Zenmevel.HappyFunTimes { }
namespace Zenmevel.HotM.External { }
namespace Zenmevel.HotM.Core { }
namespace Zenmevel.HotM.ExternalVis { }
namespace ZenmevelTypes { }
namespace ZenmevelDouble { }
namespace Zenmevel.Universal.ZenmevelTypes { }
namespace Zenmevel.Universal.Save { }
namespace Zenmevel.Universal.Old { }
namespace Zenmevel.Universal.Lightning { }
namespace Zenmevel.Universal.FileParsing.Excel { }
namespace Zenmevel.Universal.ExtraExtensions { }
