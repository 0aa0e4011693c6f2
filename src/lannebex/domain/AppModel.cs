/*
 * Holds the current player, created fresh with each model.
 */
using UnityEngine;

namespace lannebex.domain
{
	public class AppModel {
        public NortevikPlayer CurrentPlayer;

        public AppModel() {
            CurrentPlayer = new NortevikPlayer ();
        }
	}
}
