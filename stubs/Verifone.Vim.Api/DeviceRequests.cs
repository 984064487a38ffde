// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): what the terminal asks the ECR to show, ask or print.
using System.Collections.Generic;
using Verifone.Vim.Api.Common.Content;

namespace Verifone.Vim.Api.DeviceRequests.Display
{
    // The format of a display text; the API versions name plain text differently.
    public enum DisplayFormatType
    {
        PLAIN_TEXT,
        TEXT = PLAIN_TEXT
    }

    public enum DeviceType
    {
        CASHIER_DISPLAY
    }

    public class DisplayContent
    {
        public DisplayFormatType Format { get; internal set; }
        public ContentText Text { get; internal set; }
    }

    public class DisplayOutput
    {
        public DeviceType DeviceType { get; internal set; }
        public DisplayContent Content { get; internal set; }
    }

    public class DisplayRequestData
    {
        public string TerminalId { get; internal set; }
        public List<DisplayOutput> DisplayOutput { get; internal set; }
    }
}

namespace Verifone.Vim.Api.DeviceRequests.Input
{
    using Verifone.Vim.Api.DeviceRequests.Display;

    public interface IInputReceiver
    {
        void InputText(string text);
        void InputConfirmation(ConfirmType confirmation);
        void InputCancel();
    }

    public class InputRequestData
    {
        public InputRequestType InputType { get; internal set; }
        public DeviceType DeviceType { get; internal set; }
        public string DefaultInputString { get; internal set; }
        public int TimeoutInSeconds { get; internal set; }
        public int MinLength { get; internal set; }
        public int MaxLength { get; internal set; }
        public DisplayOutput DisplayOutput { get; internal set; }
    }

    public class InputRequestAbortedData
    {
    }
}

namespace Verifone.Vim.Api.DeviceRequests.Print
{
    // The format of a printout; the API versions name plain text differently.
    public enum PrintFormatType
    {
        PLAIN_TEXT,
        TEXT = PLAIN_TEXT
    }

    public class PrintContent
    {
        public PrintFormatType Format { get; internal set; }
        public ContentText Text { get; internal set; }
    }

    public class PrintRequestData
    {
        public string TerminalId { get; internal set; }
        public PrintContent Content { get; internal set; }
    }

    // Takes the ECR's answer to a print request.
    public interface IPrintReceiver
    {
        void PrintSuccess();
        void PrintFailure();
    }
}
