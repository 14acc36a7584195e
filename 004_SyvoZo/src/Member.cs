/*
 * A Unity behaviour whose Recovery only invokes the callback assigned to RecoveryCall, so the
 * owning pool decides how the member is returned.
 */
using System;


namespace SyvoZo
{
    public class Member : MonoBehaviourSimplify , IMember
    {
        private Action mRecovery;

        public Action RecoveryCall
        {
            get { return mRecovery; }
            set { mRecovery = value; }
        }

        public virtual void Recovery()
        {
            mRecovery?.Invoke();
        }

        protected override void OnBeforeDestroy()
        {
           
        }
    }
}
