// Stand-in of WELTAREL.Advertisement (ad service): src only declares a field of this type.
namespace WELTAREL.Advertisement
{
    public class ADmanager
    {
    }
}
