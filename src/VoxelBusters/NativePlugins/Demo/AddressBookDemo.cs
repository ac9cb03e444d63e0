/*
 * Holds the layout settings and cached state for an address book demo: column width, row height, a
 * cap on rendered contacts, the fetched contacts and their pictures, and a scroll view.
 */
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
    public class AddressBookDemo : NPDisabledFeatureDemo
	{
		#region Properties
		
		[SerializeField]
		private float			m_eachColumnWidth;
		
		[SerializeField]
		private float			m_eachRowHeight				= 150f;
		
		[SerializeField]
		private int				m_maxContactsToRender 		= 50;
		
		private AddressBookContact[]    m_contactsInfo;
		
		private Texture[]		m_contactPictures;
		
		private GUIScrollView	m_contactsScrollView;
		
		#endregion
	}
}
