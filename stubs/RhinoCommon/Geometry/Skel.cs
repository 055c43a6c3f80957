namespace Rhino.Geometry.Intersect { public static partial class Intersection {} public partial class CurveIntersections {} public partial class IntersectionEvent {} }
namespace Rhino.DocObjects { public partial class Layer {} public partial class ObjectAttributes {} }
namespace Rhino.Display { public partial class CustomDisplay {} public partial class Text3d {} }
namespace Rhino.Geometry { public partial class AreaMassProperties {} public partial class VolumeMassProperties {} public partial struct Rectangle3d {} public partial struct Arc {} public partial struct Circle {} public partial class MeshingParameters {} public partial class RevSurface : Surface {} public partial class Silhouette {} }
