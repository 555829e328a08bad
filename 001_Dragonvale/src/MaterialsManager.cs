/*
 * Lends out PhysicsMaterial2D from a list: taking removes the first entry (an empty list throws),
 * and returning re-adds it unless already present.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialsManager : MonoBehaviour {
	public List<PhysicsMaterial2D> m_materials;

	public PhysicsMaterial2D getFreshMaterial() {
		PhysicsMaterial2D material = m_materials [0];
		m_materials.Remove (material);
		return material;
	}

	public void returnMaterial(PhysicsMaterial2D old_material) {
		if (!m_materials.Contains(old_material)) {
			m_materials.Add(old_material);
		}
	}
}
