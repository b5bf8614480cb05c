/*
 * Holds two flags: whether the program runs without a server, set by noServer and cleared by
 * serverConnected, and whether staff data must be downloaded, set by staffNeedDown and never
 * cleared here.
 */
namespace NorreVo
{
    public class isLocal
    {
        private bool local = false;
        private bool staffDown = false;
        public isLocal()
        {
            local = false;
        }

        public void noServer()
        {
            local = true;
        }
        public void serverConnected()
        {
            local = false;
        }
        public bool isNoServer()
        {
            return local;
        }

        public void staffNeedDown()
        {
            staffDown = true;
        }

        public bool isNewStaff()
        {
            return staffDown;
        }
    }


      
}
