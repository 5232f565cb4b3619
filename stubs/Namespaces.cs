// Empty namespaces. The game's files import these with `using` lines but take nothing from them: in the original build they
// came from the engine's add-ons, the Flash renderer and the studio's framework. Declaring them empty lets those using lines
// stay as they are.

namespace FSM { }
namespace FSM.Core { }
namespace Events { }
namespace PRIVINEX { }
namespace UnityExtension { }
namespace LibUniSWF { }
namespace DD { }
namespace DD_Data { }
namespace DALTETEC.Objects { }
namespace DALTETEC.Physics { }
namespace DALTETEC.Racing.Input { }
namespace DALTETEC.Utils { }
namespace DALTETEC.Game { }
namespace pumpkin { }
namespace pumpkin.core { }
namespace pumpkin.display.cameraBehaviours { }
namespace pumpkin.filters { }
namespace pumpkin.geom { }
namespace pumpkin.managers { }
namespace pumpkin.media { }
namespace pumpkin.net { }
namespace pumpkin.swf.analytics { }
namespace pumpkin.utils { }
