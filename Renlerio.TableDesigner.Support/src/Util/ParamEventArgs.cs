/*
 * Event payload carrying one ParamBase<T>, fixed at construction, so handlers can see which
 * parameter the event concerns.
 */
namespace Renlerio.TableDesigner.Support.Util
{

    public class ParamEventArgs<T> : System.EventArgs where T : System.IComparable
    {
        private readonly ParamBase<T> _param;

        public ParamEventArgs(ParamBase<T> param)
        {
            _param = param;
        }

        public ParamBase<T> Param
        {
            get { return _param; }
        }
    }
}
