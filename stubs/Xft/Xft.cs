// Stand-in for Xffect (Xft): imported by the code but no type is used, so only the namespace exists.
namespace Xft
{
    internal class XftPlaceholder { }
}
