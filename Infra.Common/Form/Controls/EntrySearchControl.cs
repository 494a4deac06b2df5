/*
 * Defines two enums for entry controls: the keyboard layout to show, from Pin through signed
 * numbers, and the keyboard action, such as Search, Send or Next.
 */
using Infra.Common.Form.Services;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Infra.Common.Form.Controls
{
    public enum KeyboardTypes
    {
        Pin,
        Phone,
        Email,
        Url,
        Text,
        Password,
        Decimal,
        Number,
        SignDecimalNumber,
        SignNumber,
        Numeric,
    }

    public enum KeyboardActions
    {
        Search,
        Send,
        Done,
        Go,
        Next,
    }
}
