// Stand-in for TriLib: the error handed to a load's onError callback.
using System;

namespace TriLibCore
{
    public interface IContextualizedError
    {
        Exception GetInnerException();
    }
}
