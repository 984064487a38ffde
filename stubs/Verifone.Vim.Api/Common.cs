// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the shared value types (currency, language,
// text content, tokens, receipts and the elements of a terminal printout).
using System.Collections.Generic;
using Verifone.Vim.Api.Common.Content;
using Verifone.Vim.Api.Common.TextFormatting;
using Verifone.Vim.Api.DeviceRequests.Print;

namespace Verifone.Vim.Api.Common
{
    public enum CurrencyType
    {
        EUR,
        GBP
    }

    // The terminal's language; the two API versions name English differently.
    public enum LanguageType
    {
        SYSTEM_DEFAULT,
        ENGLISH,
        UK_EN = ENGLISH
    }
}

namespace Verifone.Vim.Api.Common.Content
{
    public enum ConfirmType
    {
        YES,
        NO
    }

    public enum InputRequestType
    {
        TEXT,
        SIMPLE_TEXT,
        PASSWORD,
        CONFIRM,
        EXIT_CONFIRMATION
    }

    public class FormattedText
    {
        public string Text { get; internal set; }
    }

    // Text sent by the terminal: the plain text and the same text line by line.
    public class ContentText
    {
        internal ContentText(IEnumerable<string> lines)
        {
            FormattedTexts = new List<FormattedText>();
            foreach (string line in lines)
            {
                FormattedTexts.Add(new FormattedText { Text = line + "\n" });
            }
            PlainText = string.Concat(FormattedTexts.ConvertAll(f => f.Text));
        }

        public string PlainText { get; private set; }
        public List<FormattedText> FormattedTexts { get; private set; }
    }
}

namespace Verifone.Vim.Api.Common.Token
{
    public enum TokenType
    {
        PAN,
        TOKENIZE,
        POSENTRYMODE
    }

    public enum TokenSchemeId
    {
    }

    public enum EnrolmentStatus
    {
    }

    public class TokenRequest
    {
        internal TokenType RequestedType { get; private set; }

        public class Builder
        {
            private readonly TokenRequest request = new TokenRequest();

            public Builder Type(TokenType type)
            {
                request.RequestedType = type;
                return this;
            }

            public TokenRequest Build()
            {
                return request;
            }
        }
    }

    public class Token
    {
        public TokenType Type { get; internal set; }
        public string Value { get; internal set; }
        public string Expiry { get; internal set; }
        public TokenSchemeId SchemeId { get; internal set; }
        public EnrolmentStatus EnrolmentStatus { get; internal set; }
    }
}

namespace Verifone.Vim.Api.Common.Receipt
{
    // A receipt of a transaction, as the terminal prints it.
    public class Receipt
    {
        public PrintContent Content { get; internal set; }
    }
}

namespace Verifone.Vim.Api.Common.TextFormatting
{
    public enum TextAlignment
    {
        Left,
        Center
    }

    public enum TextStyle
    {
        Normal,
        Regular,
        Bold
    }

    public enum TextWidth
    {
        Normal,
        Double,
        DoubleWide,
        Stretched
    }

    public enum TextHeight
    {
        Normal,
        Double
    }
}

namespace Verifone.Vim.Api.Common.Print
{
    // One piece of text that the ECR asks the terminal to print.
    public class TextPrintElement
    {
        internal string Text { get; private set; }
        internal TextAlignment Alignment { get; private set; }
        internal TextStyle Style { get; private set; }
        internal TextWidth Width { get; private set; }
        internal TextHeight Height { get; private set; }
        internal bool EndOfLine { get; private set; }

        public class Builder
        {
            private readonly TextPrintElement element = new TextPrintElement();

            public Builder TextAlignment(TextAlignment alignment)
            {
                element.Alignment = alignment;
                return this;
            }

            public Builder TextStyle(TextStyle style)
            {
                element.Style = style;
                return this;
            }

            public Builder TextWidth(TextWidth width)
            {
                element.Width = width;
                return this;
            }

            public Builder TextHeight(TextHeight height)
            {
                element.Height = height;
                return this;
            }

            public Builder Text(string text)
            {
                element.Text = text;
                return this;
            }

            public Builder EndOfLineFlag(bool endOfLine)
            {
                element.EndOfLine = endOfLine;
                return this;
            }

            public TextPrintElement Build()
            {
                return element;
            }
        }
    }
}
