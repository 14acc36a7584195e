// Stand-in for TriLib: an exception with the context of the load it stopped.
using System;

namespace TriLibCore
{
    public class ContextualizedError : Exception, IContextualizedError
    {
        public AssetLoaderContext Context { get; }

        public ContextualizedError(Exception innerException, AssetLoaderContext context)
            : base(innerException.Message, innerException)
        {
            Context = context;
        }

        public Exception GetInnerException() => InnerException;
    }
}
