// Stand-in for the Facebook SDK for Unity: MultiGameScene imports the namespace and uses nothing from it.
namespace Facebook.Unity
{
	static class Namespace
	{
	}
}
