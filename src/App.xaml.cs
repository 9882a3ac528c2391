using System.Windows;

namespace DraveVel;

public partial class App : Application
{
}
