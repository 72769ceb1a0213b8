using System;
using System.Security.Principal;
using System.Threading;

/// <summary>
/// One guard per process, backed by a named event scoped to the current Windows user's SID, so each
/// user gets their own single copy.
/// </summary>
internal sealed class SingleInstanceGuard
{
	#region Fields

	private static System.Lazy<SingleInstanceGuard> instance;
	
	private EventWaitHandle waitHandle;
	private bool createdNew;
	
	private static Func<SingleInstanceGuard> factory;

	#endregion Fields


	#region Constructors

	private
	SingleInstanceGuard()
	{
		string handleName = String.Format(ResourceStrings.lb(-1019586659) , ResourceStrings.lb(-1019586677), WindowsIdentity.GetCurrent().User.Value);
		// createdNew is false when another process of this user already owns the name; that flag
		// alone decides IsFirstInstance.
		waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, handleName, out createdNew);

		
		// We don't automatically close this handle here.
		// The instance remains alive until Windows closes the app,
		// and we want the handle to stay active for the lifetime of the process
		// Note that the Windows OS will release named synchornisation handles when the process exits.
	}
	
	static SingleInstanceGuard()
	{
		// Lets a factory assigned earlier take the place of Create; otherwise Create builds the
		// guard.
		if (factory == null) {
			factory = Create;
		}
		
		instance = new System.Lazy<SingleInstanceGuard>(factory);
	}

	#endregion Constructors


	#region Methods

	
	public static SingleInstanceGuard
	Instance()
	{
		return instance.Value;
	}
	
	public bool
	IsFirstInstance()
	{
		return createdNew;
	}
	
	private static SingleInstanceGuard
	Create()
	{
		return new SingleInstanceGuard();
	}

	#endregion Methods
}
