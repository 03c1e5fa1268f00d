using System.Windows;

namespace MelsaBex
{
    public partial class App : Application
    {
    }
}
