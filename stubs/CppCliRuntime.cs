// Stand-in: the C++/CLI runtime's start-up classes (the <CrtImplementationDetails> namespace)
// that Module1.cs names. The real ones come with the MSVC compiler; these hold only the
// members Module1 calls. Compiled into NorroDex.
using System;

namespace CrtImplementationDetails
{
	internal struct LanguageSupport { }

	// gcroot<String^>: one GCHandle held in native memory.
	internal struct gcroot { }

	internal class Progress
	{
		internal enum State
		{
			Uninitialized,
			Started,
			NativeInitialized,
			Initialized
		}
	}

	internal enum __enative_startup_state
	{
		__uninitialized,
		__initializing,
		__initialized
	}

	internal class ThisModule
	{
	}

	internal class ModuleLoadException : Exception
	{
		public ModuleLoadException(string message) : base(message) { }

		public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
	}

	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			this.NestedException = nestedException;
		}

		public Exception NestedException { get; }
	}

	// Runs the registered handlers when the application domain unloads.
	internal class ModuleUninitializer
	{
		internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		private readonly System.Collections.Generic.List<EventHandler> handlers = new System.Collections.Generic.List<EventHandler>();

		private ModuleUninitializer()
		{
			AppDomain.CurrentDomain.DomainUnload += this.Unload;
			AppDomain.CurrentDomain.ProcessExit += this.Unload;
		}

		internal void AddHandler(EventHandler handler)
		{
			lock (this.handlers)
			{
				this.handlers.Add(handler);
			}
		}

		private void Unload(object source, EventArgs arguments)
		{
			EventHandler[] current;
			lock (this.handlers)
			{
				current = this.handlers.ToArray();
				this.handlers.Clear();
			}
			for (int index = current.Length - 1; index >= 0; index--)
			{
				current[index](source, arguments);
			}
		}
	}
}
