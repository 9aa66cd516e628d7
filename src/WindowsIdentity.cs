/*
 * Each GetCurrent call returns a new identity whose Name field is left null.
 */
namespace agsXMPP
{
    public class WindowsIdentity
    {
        public static WindowsIdentityIdentity GetCurrent() {
            return new WindowsIdentityIdentity();
        }
    }

    public class WindowsIdentityIdentity
    {
        public string Name;
    }
}
