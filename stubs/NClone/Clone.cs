// Stand-in for the NClone package (not served here): a deep clone of an object graph,
// handed on to DeepCloner.
using Force.DeepCloner;

namespace NClone
{
    public static class Clone
    {
        public static T ObjectGraph<T>(T source)
        {
            return source.DeepClone();
        }
    }
}
