/*
 * View chain states: Administrator, Client or Scratch.
 */
namespace com.milato.cs4outlook.viewmodels
{
	public enum ViewChainStates
	{
		Administrator,
		Client,
		Scratch
	}
}
