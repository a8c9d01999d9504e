using Agilent.B1500.InterOpModels;

namespace Agilent.B1500.Scripting.Program.ServiceInterface
{
	/// <summary>
	/// The program sequence, as the user interface sees it.
	/// </summary>
	public interface IProgramSequence
	{
		/// <summary>
		/// The root block of the program.
		/// </summary>
		IProgramComponent Begin { get; }

		/// <summary>
		/// The component whose error ended or marked the last run.
		/// </summary>
		IProgramComponent ErrorComponent { get; set; }

		/// <summary>
		/// Runs the program from its beginning.
		/// </summary>
		void Run();

		/// <summary>
		/// Runs on from the current component until the end or a break point.
		/// </summary>
		void Continue();

		/// <summary>
		/// Runs one component.
		/// </summary>
		void Step();

		/// <summary>
		/// The providers whose statements may be inserted after the component.
		/// </summary>
		IProgramComponentProviderSetCollection GetProviderCandidates(IProgramComponent atComp);
	}

	/// <summary>
	/// Creates one kind of program component.
	/// </summary>
	public interface IProgramComponentProvider
	{
		string Name { get; }
		IProgramComponent CreateProgramComponent();
	}

	public interface IProgramComponentProviderSet
	{
		string Category { get; }
		int Count { get; }
		IProgramComponentProvider this[int index] { get; }
	}

	public interface IProgramComponentProviderSetCollection
	{
		int Count { get; }
		IProgramComponentProviderSet this[int index] { get; }
	}

	/// <summary>
	/// A named group of providers, such as the plug-in statements of the host.
	/// </summary>
	public interface IProgramComponentProviderGroup
	{
		string Name { get; }
		bool HasProgramComponentProvider(IProgramComponent component);
		bool HasProgramComponentProvider(string providerKeyword);
		IProgramComponentProvider GetProgramComponentProvider(string providerKeyword);
	}

	public interface IDefaultProgramComponentProviderGroup : IProgramComponentProviderGroup
	{
		IProgramComponentProvider[] GetProviderList();
	}

	/// <summary>
	/// The provider groups registered with a program sequence.
	/// </summary>
	public interface IProgramComponentProviderGroupSet
	{
		void Add(IProgramComponentProviderGroup newProviderGroup);
		bool HasProgramComponentProvider(IProgramComponent component);
		bool HasProgramComponentProvider(string providerKeyword);
		IProgramComponentProvider GetProgramComponentProvider(string providerKeyword);
	}

	/// <summary>
	/// A plug-in statement handed in by the host.
	/// </summary>
	public interface IPlugin
	{
		/// <summary>
		/// The text of the plug-in's line in the listing.
		/// </summary>
		string GetLineString();
	}

	/// <summary>
	/// The host's factory of one kind of plug-in.
	/// </summary>
	public interface IPluginProvider
	{
		string Name { get; }
		RasterImageBearer Icon { get; }
		IPlugin CreatePlugin();
		bool IsPluginProvider(IPlugin plugin);
	}
}
