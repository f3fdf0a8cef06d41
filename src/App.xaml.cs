using System.Windows;

namespace _albenix
{
    public partial class App : Application
    {
    }
}
