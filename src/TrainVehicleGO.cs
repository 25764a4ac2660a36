/*
 * Owns the Unity objects that make up one train vehicle. init instantiates the template's top
 * part, two bogies and two couplings at (0, -250, 0) and initializes each of them, and destroy
 * tears them down. adjustTopPartPositionAfterBogieMovement places the top part from the current
 * bogie positions, so it belongs after the bogies move.
 */
using UnityEngine;

public class TrainVehicleGO
{
	public ulong id;
	public TrainVehicleTemplate vehicleTemplate;
	public TrainTopGO topGO = null;
	public TrainBogieGO[] bogiesGO = new TrainBogieGO[2];
	public TrainCouplingGO[] couplingsGO = new TrainCouplingGO[2];

	public void init(ulong id, TrainVehicleTemplate vehicleTemplate) {

		this.id = id;
		this.vehicleTemplate = vehicleTemplate;

		topGO = Object.Instantiate(vehicleTemplate.prefab_topPart, new Vector3(0, -250, 0), Quaternion.identity).GetComponent<TrainTopGO>();
		topGO.init(this);

		for ( int i = 0; i < 2; i++ ) {
			bogiesGO[i] = Object.Instantiate(vehicleTemplate.prefab_bogie, new Vector3(0, -250, 0), Quaternion.identity).GetComponent<TrainBogieGO>();
			bogiesGO[i].init(i);

		}
		for ( int i = 0; i < 2; i++ ) {
			couplingsGO[i] = Object.Instantiate(vehicleTemplate.prefab_coupling, new Vector3(0, -250, 0), Quaternion.identity).GetComponent<TrainCouplingGO>();
			couplingsGO[i].init(this.id, i);
		}

	}

	/// <summary>
	/// topGO.destroy runs first, so its panels are unregistered before the object itself is
	/// destroyed.
	/// </summary>
	public void destroy() {
		topGO.destroy();
		Object.Destroy(topGO.gameObject); topGO = null;
		for ( int i = 0; i < 2; i++ ) {
			Object.Destroy(bogiesGO[i].gameObject); bogiesGO[i] = null;
			Object.Destroy(couplingsGO[i].gameObject); couplingsGO[i] = null;
		}
	}

	public void adjustTopPartPositionAfterBogieMovement() {
		// The top sits 1 unit above the bogie midpoint, facing from bogie 0 toward bogie 1: bogies
		// at (0,0,0) and (10,0,0) put it at (5,1,0), looking along +x.
		topGO.transform.position = (bogiesGO[0].transform.position + bogiesGO[1].transform.position) / 2f + new Vector3( 0f, 1f, 0f);
		topGO.transform.rotation = Quaternion.LookRotation(bogiesGO[1].transform.position - bogiesGO[0].transform.position, Vector3.up);
	}
}
