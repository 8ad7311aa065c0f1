/*
 * Contract for an object that computes and returns a value of any type on request.
 */
namespace Renlerio.Imaging.Lib.Core
{
    public interface IEvaluatable
    {
        object Evaluate();
    }
}
