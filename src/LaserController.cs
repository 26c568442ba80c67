/*
 * Every frame, sets each renderer in the node, lens and beam arrays to its matching sprite field,
 * so a changed field shows on all of them next frame.
 */
using UnityEngine;

public class LaserController : MonoBehaviour {
	
	public Sprite m_node_sprite;
	public Sprite m_lens_sprite;
	public Sprite m_beam_sprite;

	public SpriteRenderer[] m_nodes;
	public SpriteRenderer[] m_lenses;
	public SpriteRenderer[] m_beams;
	
	void Update () {
		for (int i = 0; i < m_nodes.Length; ++i){
			m_nodes[i].sprite = m_node_sprite;
		}
		for (int i = 0; i < m_lenses.Length; ++i){
			m_lenses[i].sprite = m_lens_sprite;
		}
		for (int i = 0; i < m_beams.Length; ++i){
			m_beams[i].sprite = m_beam_sprite;
		}
	}
}
