// Part of the XNA 3.1 stand-in (stubs/Xna): one placeholder type per namespace that src/ imports but does not use.
namespace Microsoft.Xna.Framework.GamerServices { public static class GamerServicesPlaceholder { } }
namespace Microsoft.Xna.Framework.Storage { public static class StoragePlaceholder { } }
namespace Microsoft.Xna.Framework.Design { public static class DesignPlaceholder { } }
namespace Microsoft.Xna.Framework.Graphics.PackedVector { public static class PackedVectorPlaceholder { } }
