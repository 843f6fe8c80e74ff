// Stand-in for the separate capacitor-life module (capacitor_alone_dll.Capacitor). Not the real
// module: Main_entry() does nothing and returns.
namespace capacitor_alone_dll
{
    public class Capacitor
    {
        public void Main_entry()
        {
        }
    }
}
