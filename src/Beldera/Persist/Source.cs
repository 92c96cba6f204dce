namespace Beldera.Persist{
	/**
	 *  Origins of the data
	 */
	public enum Source{LocalStorage, UserChange, Server, Initialisation}
}
