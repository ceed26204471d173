using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Signs a cloud source in with the entries of its sign-in object (AugustHomeAuth, NestAuth,
    /// NexiaAuth, SmartThingsAuth): saving runs the source's sign-in, and its error stays on the
    /// page.
    /// </summary>
    internal class AuthenticationEditor : DefaultEditor
    {
        readonly Func<CancellationToken, Task> _signIn;

        public override string Title { get; }

        public AuthenticationEditor(string title, object auth, Func<CancellationToken, Task> signIn) : base(auth)
        {
            Title = title;
            _signIn = signIn;
        }

        /// <summary>
        /// The sign-in objects carry no XML attributes, which the page takes for hidden: every
        /// entry of them is shown.
        /// </summary>
        public override bool IsVisible(string propertyName, bool visible) => true;

        public override async Task<bool> Save(CancellationToken cancellationToken)
        {
            await _signIn(cancellationToken);
            return true;
        }
    }
}
