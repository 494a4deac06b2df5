/*
 * Contract for success-or-failure sound and vibration feedback and status-bar changes.
 */
using System;

namespace Infra.Common.Services
{
    public interface ISoundService
    {
        void PlaySound(Boolean isSuccess);
        void PlayVibrator(Boolean isSuccess);
        void ChangeStatusBar();

    }
}
