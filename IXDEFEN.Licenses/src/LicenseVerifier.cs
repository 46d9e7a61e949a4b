using System;
using System.Threading;

namespace IXDEFEN.Licenses
{
    /// <summary>
    /// Has the licence server verify the licence now and once a day after, through a refresh.
    /// </summary>
    public class LicenseVerifier
    {
        private readonly ILicense _license;
        private Timer _timer;

        public LicenseVerifier(ILicense license)
        {
            _license = license;
        }

        public void Start()
        {
            _timer = new Timer(_ => _license.RefreshAsync(), null, TimeSpan.Zero, TimeSpan.FromDays(1));
        }
    }
}
