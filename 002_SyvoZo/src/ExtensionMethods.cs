/*
 * Lets Unity's AsyncOperation and UnityWebRequestAsyncOperation be awaited. Each GetAwaiter hooks
 * the operation's completed event so that it finishes a TaskCompletionSource, and awaiting that
 * Task resumes once Unity reports completion.
 */
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

public static class ExtensionMethods
{
	///Allows awaiting UnityEngine.AsyncOperation. 
	public static TaskAwaiter GetAwaiter(this UnityEngine.AsyncOperation asyncOp)
	{
		var tcs = new TaskCompletionSource<object>();
		asyncOp.completed += obj => { tcs.SetResult(null); };
		return ((Task)tcs.Task).GetAwaiter();
	}
	
	///Allows await-ing web requests in Unity.
	public static TaskAwaiter GetAwaiter(this UnityEngine.Networking.UnityWebRequestAsyncOperation asyncOp)
	{
		var tcs = new TaskCompletionSource<object>();
		asyncOp.completed += obj => { tcs.SetResult(null); };
		return ((Task)tcs.Task).GetAwaiter();
	}
}
