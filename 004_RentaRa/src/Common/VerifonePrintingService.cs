using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Verifone.Vim.Api.Parameters;

namespace RentaRa.Common
{
    public class VerifonePrintingService
	{
		/// <summary>
		/// Pending print jobs in arrival order, filled by callers and drained by one worker loop.
		/// </summary>
		private ConcurrentQueue<PrintParameters> _queue;

		public VerifonePrintingService()
		{
			_queue = new ConcurrentQueue<PrintParameters>();
		}

		public void AddToPrint(PrintParameters parameters)
		{
			if (parameters == null)
			{
				return;
			}

			_queue.Enqueue(parameters);
			AppLog.Info("AddPrint");
			// Starts a worker only if none runs; otherwise the running loop picks the job up.
			if (printTask == null)
			{
				AppLog.Info("BeforePrint");
				StartPrint();
				AppLog.Info("AfterPrint");
			}
		}

		private int GetQueueLength()
		{
			return _queue.Count;
		}


		private Task printTask;
		private void StartPrint()
		{
			// Runs on the thread pool so AddToPrint returns without waiting for printing.
			printTask = Task.Run(async () =>
			{
				await WorkPrint();
			});
		}


		private async Task WorkPrint()
		{
			while (true)
			{
				if (GetQueueLength() <= 0)
				{
					// Clearing the field before exiting lets the next AddToPrint start a fresh
					// worker.
					printTask = null;
					break;
				}
				else
				{
					AppLog.Info("Print not null");
					// Polls every three seconds, so each job waits at least that long.
					await Task.Delay(3000);
					AppLog.Info("Print after await");
					// If the terminal is not Ready and Idle, the job stays queued and is checked
					// again after the next delay.
					if (ApplicationVariables.VimConnectionServer.IntegratedVerifoneStatus == Enums.EnumTerminalStatus.Ready)
					{
						if (ApplicationVariables.VimConnectionServer.IntegratedVerifonePrintingStatus == Enums.EnumTerminalPrintingStatus.Idle)
						{
							AppLog.Info(ApplicationVariables.VimConnectionServer.IntegratedVerifoneStatus.ToString());
							AppLog.Info(ApplicationVariables.VimConnectionServer.IntegratedVerifonePrintingStatus.ToString());
							AppLog.Info("Check finished");

							PrintParameters parameters;
							_queue.TryDequeue(out parameters);
							AppLog.Info("Deque finished");
							try
							{
								await PrintReceipt(parameters);
								AppLog.Info("Print finished");
							}
							catch (Exception ex)
							{
								// A failed job is logged and dropped, not requeued; the loop
								// continues with the next one.
								AppLog.Error("VerifonePrintingService", "WorkPrint", ex.ToString(), "");
							}
						}
					}
				}
			}
		}

		private async Task PrintReceipt(PrintParameters parameters)
		{
			await ApplicationVariables.VimConnectionServer.StartTerminalPrint(ApplicationVariables.IntegratedVimApi, parameters);
		}
	}
}
