/// <summary>
/// Internal interface with one read-only boolean property, isSingletonObject.
/// </summary>
interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}
