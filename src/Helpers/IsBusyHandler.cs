/*
 * Runs an action or async operation only when the shared IsBusy flag is clear, sets the flag
 * during the run, and clears it in finally even when the operation throws; both overloads share
 * the flag.
 */
using System;
using System.Threading.Tasks;
namespace CalmeTo.Helpers
{
	public static class IsBusyHandler
	{
		static readonly object _locker = new object();

		public static bool IsBusy { get; private set; }

		public static void Handle(Action operation)
		{
			lock (_locker)
			{
				if (IsBusy)
				{
					return;
				}
				try
				{
					IsBusy = true;
					operation.Invoke();
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					IsBusy = false;
				}
			}
		}

		public static async Task Handle(Func<Task> operation)
		{
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;

			try
			{
				await operation.Invoke();
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				IsBusy = false;
			}
		}
	}
}
