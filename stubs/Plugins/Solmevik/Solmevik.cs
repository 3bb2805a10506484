// Stand-in for the Solmevik namespace that UIStoreEarnHandler imports. Nothing the scripts call
// lives in it (FacebookHandler is the game's own class), so it holds only this empty marker type.
namespace Solmevik {
	public static class SolmevikNamespace {
	}
}
