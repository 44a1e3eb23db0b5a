/// <summary>
/// Lets an implementer report a System.Type through a single method.
/// </summary>
public interface IRegisteredComponent
{
	System.Type GetRegisteredComponentBaseClassType ();
}
