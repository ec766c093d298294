using System.Windows;

namespace PriraTix
{
    public partial class App : Application
    {
    }
}
