// Stand-in for PandoraSharp: the Pandora cloud service cannot be reached from this build; sign-in always fails.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PandoraSharp
{
    /// <summary>
    /// The rating sent as feedback for a track of a station.
    /// </summary>
    public enum SongRating
    {
        ban,
        love
    }

    public class PandoraException : Exception
    {
        public PandoraException(string message) : base(message) { }
    }

    /// <summary>
    /// A Pandora account session: sign in with the account's user name and password, then rate
    /// tracks of its stations.
    /// </summary>
    public class Pandora
    {
        public bool IsLoggedIn { get; private set; }

        public Task LoginAsync(string username, string password, CancellationToken cancellationToken)
        {
            IsLoggedIn = false;
            return Task.FromException(new PandoraException("The Pandora service is not available"));
        }

        public Task AddFeedbackAsync(string stationToken, string trackToken, SongRating rating, CancellationToken cancellationToken)
        {
            if (!IsLoggedIn)
                return Task.FromException(new PandoraException("Not signed in to Pandora"));
            return Task.FromException(new PandoraException("The Pandora service is not available"));
        }
    }
}
