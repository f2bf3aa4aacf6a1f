namespace VelveNix.Tests;

/// <summary>
/// The tests that share the library's singletons (SessionManager, UsbCommunicationManager,
/// LanguageManager, AT64_protocol_class, WebManager) run one at a time in this collection.
/// </summary>
[CollectionDefinition("Singletons", DisableParallelization = true)]
public class SingletonCollection
{
}
