/*
 * Tests drive a VimObject through initialisation, purchase, refund, reconciliation and abort, each
 * time waiting for the event that carries the terminal's answer. Each test builds its terminal on
 * its own temporary application directory, which Dispose deletes with everything under it. Every
 * printout the terminal asks for is queued in order, so tests can check receipts by position.
 * Answer hooks its handler up before starting the action, so an answer raised during the start
 * call itself is still caught.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PTVerifoneTerminal.PTVerifoneTerminal;
using Verifone.Vim.Api.Results;
using Xunit;

namespace SelviNix.Tests
{
    // PTVerifoneTerminal's VimObject driving a terminal of the Verifone VIM stand-in (stubs/Verifone.Vim.Api).
    public class PTVerifoneTerminalTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a directory of its own and
        /// logs never mix.
        /// </summary>
        private readonly string applicationPath = Path.Combine(Path.GetTempPath(), "vim-" + Guid.NewGuid().ToString("N"));
        private readonly ConcurrentQueue<string> printed = new ConcurrentQueue<string>();

        public void Dispose()
        {
            Directory.Delete(applicationPath, true);
        }

        private VimObject ReadyTerminal()
        {
            var vim = new VimObject(applicationPath, "7", "2.1");
            // Subscribed before initialisation so that no printout is missed.
            vim.PrintRequest += (sender, text) => printed.Enqueue(text);
            Assert.IsAssignableFrom<Verifone.Vim.Api.IVimApi>(Answer(h => vim.TerminalApiReady += h, vim.InitialiseVim));
            return vim;
        }

        private static object Answer(Action<VimEventHandler> subscribe, Action start)
        {
            var answer = new TaskCompletionSource<object>();
            // TrySetResult lets a handler left subscribed by an earlier Answer fire again without
            // throwing: in the reconciliation test the refund raises TransactionSuccess on the
            // purchase's spent handler too.
            subscribe((sender, result) => answer.TrySetResult(result));
            start();
            // Wait returns false after 5000 ms with no answer, failing the test with this message.
            Assert.True(answer.Task.Wait(5000), "the terminal gave no answer");
            return answer.Task.Result;
        }

        [Fact]
        public void InitialiseVimGivesTheTerminalApi()
        {
            Assert.NotNull(ReadyTerminal().terminalApi);
        }

        [Fact]
        public void PurchaseIsApprovedForItsAmountAndItsReceiptPrinted()
        {
            var vim = ReadyTerminal();

            var result = (TransactionResult)Answer(h => vim.TransactionSuccess += h, () => vim.StartPurchaseTransaction(125.50m));

            Assert.Equal(125.50m, result.AuthorizedAmount);
            // Single also proves the purchase printed exactly one text; the amount shows two
            // decimals, 125.50.
            Assert.Contains("PURCHASE\nEUR 125.50\nAPPROVED", Assert.Single(printed));
            // The log may sit in any subfolder, but exactly one vim.log must exist.
            Assert.Contains("ECR printed for terminal", File.ReadAllText(Directory.GetFiles(applicationPath, "vim.log", SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void RefundIsApprovedForItsAmount()
        {
            var vim = ReadyTerminal();

            var result = (TransactionResult)Answer(h => vim.TransactionSuccess += h, () => vim.StartRefundTransaction(20m));

            Assert.Equal(20m, result.AuthorizedAmount);
            Assert.Contains("REFUND\nEUR 20.00", Assert.Single(printed));
        }

        [Fact]
        public void ReconciliationReportsTheTotalsOfTheTransactions()
        {
            var vim = ReadyTerminal();
            Answer(h => vim.TransactionSuccess += h, () => vim.StartPurchaseTransaction(125.50m));
            Answer(h => vim.TransactionSuccess += h, () => vim.StartRefundTransaction(20m));

            Assert.IsType<ReconciliationResult>(Answer(h => vim.ReconciliationSuccess += h, vim.StartReconciliation));

            // Index 2 follows the purchase receipt (0) and the refund receipt (1).
            string report = printed.ToArray()[2];
            // The total nets the refund off the purchase: 125.50 − 20.00 = 105.50.
            Assert.Contains("PURCHASES 1 EUR 125.50\nREFUNDS 1 EUR 20.00\nTOTAL EUR 105.50", report);
        }

        [Fact]
        public void AbortedPurchaseFails()
        {
            var vim = ReadyTerminal();
            bool approved = false;
            vim.TransactionSuccess += (sender, result) => approved = true;

            // Abort comes straight after the start, inside the same action, so the purchase can't
            // complete first.
            var failure = (TransactionFailureResult)Answer(h => vim.TransactionFailure += h, () =>
            {
                vim.StartPurchaseTransaction(50m);
                vim.Abort();
            });

            Assert.Equal(FailureErrorType.ABORTED, failure.Error);
            Assert.False(approved);
            Assert.Empty(printed);
        }
    }
}
