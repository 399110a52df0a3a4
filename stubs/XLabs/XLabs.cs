// Stand-in for XLabs.Forms: the Android head names its Controls and Services namespaces in
// usings and uses nothing from them.
namespace XLabs.Forms.Controls
{
    public class ExtendedLabel { }
}

namespace XLabs.Forms.Services
{
    public class DisplayService { }
}
