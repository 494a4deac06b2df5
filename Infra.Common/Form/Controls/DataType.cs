/*
 * Enumerates the value kinds a form control accepts: Text, Decimal, Interger.
 */
using Xamarin.Forms;
using System;

namespace Infra.Common.Form.Controls
{
    public enum DataType : short
    {
        Text, Decimal, Interger
    }

}
