/*
 * Contract raising events when the on-screen keyboard is shown or hidden.
 */
using System;

namespace Infra.Common.Services
{
    public interface IKeyboardService
    {
        event EventHandler KeyboardIsShown;
        event EventHandler KeyboardIsHidden;
    }
}
