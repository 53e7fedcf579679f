/*
 * Tracks a player's blocks as a list of typed stacks, limited to sixteen distinct types with a
 * positive amount, plus a four-slot hot bar of recently gained types and the currently selected
 * block. AddBlock and AddBlocks go through ModifyBlockAmount, which sets a stack's absolute
 * amount. Except while loading, ModifyBlockAmount then rewrites the whole inventory to a text file
 * after every change. Start clears the hot bar, loads that file, starts a timer that refills
 * NumBlocks, and grants one Bench. Selecting a block refreshes the HUD icon and asks
 * WeaponsManager for a matching weapon.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

/// <summary>
/// One entry of the inventory list. Amount can be zero, which keeps the entry but stops it counting
/// toward the sixteen-type limit.
/// </summary>
public struct BlockStack
{
	public BlockType Type;
	public int Amount;

	public BlockStack( BlockType type, int amount )
	{
		Type = type;
		Amount = amount;
	}
}

public class Inventory : MonoBehaviour
{
	/// <summary>
	/// Limit on distinct block types with a positive amount, as counted by GetInventoryCount. A
	/// type already held can still grow past it.
	/// </summary>
	private const int INVENTORY_SIZE = 16;
	/// <summary>
	/// Cap for NumBlocks enforced by IncreaseBlocks. It is static, so every Inventory shares it.
	/// </summary>
	public static int MAX_BLOCKS = 25;

	// The block reward a player is awarded for destroying blocks
	public static int BLOCK_REWARD = 4;

	public List<BlockStack> Blocks = new List<BlockStack>();
	public BlockType[] HotBar = new BlockType[ 4 ];

	public BlockType CurrentBlock;

	/// <summary>
	/// Counter raised by one on each IncreaseBlocks call, starting at 1.
	/// </summary>
	public int NumBlocks = 1;

	public Weapon SelectedWeapon;
	WeaponsManager weaponsManager;

	/// <summary>
	/// Joined to the documents path with an underscore to form the single file path used by both
	/// SaveInventory and Load.
	/// </summary>
	string filename_inventory = "inventory.txt";

	void Start()
	{
		weaponsManager = GetComponent<WeaponsManager>();

		// Starts with Air selected, which also sets the HUD icon to the Air sprite.
		SetCurrentBlock( BlockType.Air );

		for( int i = 0; i < HotBar.Length; i++ )
		{
			HotBar[ i ] = BlockType.Air;
		}

		// Load runs after the hot bar is reset and fills only Blocks, so loaded types do not
		// appear in the hot bar.
		Load();

		// First call comes after five seconds, then one every five seconds. The method is looked
		// up by name, so renaming IncreaseBlocks breaks the refill.
		InvokeRepeating( "IncreaseBlocks", 5, 5 );
		// Runs after Load, so each start adds one Bench on top of the saved count and saves the
		// file again.
		AddBlocks( BlockType.Bench, 1 );
	}

	void IncreaseBlocks()
	{
		// Example: at 25 with MAX_BLOCKS 25 the increment gives 26, and the clamp below returns it
		// to 25.
		NumBlocks++;

		if( NumBlocks > MAX_BLOCKS )
		{
			NumBlocks = MAX_BLOCKS;
		}
	}

	public void AddBlock( BlockType blockType )
	{
		// These surface variants are stored as plain Dirt, so they share one stack.
		if( blockType == BlockType.Grass || blockType == BlockType.JungleGrass || blockType == BlockType.Snow )
		{
			blockType = BlockType.Dirt;
		}

		// Only a new type is refused when sixteen types are held; adding to an existing stack
		// still passes.
		if( GetInventoryCount() >= INVENTORY_SIZE && GetNumBlocksOfType( blockType ) == 0 )
		{
			GameObject.Find( "HUD Message" ).GetComponent<HUDMessage>().ShowMessage( "Inventory Full" );
			return;
		}

		// Leaves and vines should not count to build list
		if( blockType == BlockType.Leaves || blockType == BlockType.Vines )
		{
			return;
		}

		if( blockType == BlockType.Air )
		{
			return;
		}

		// Add it to the hot bar if theres room
		if( HotBar[ HotBar.Length - 1 ] == BlockType.Air && HotBar[ 0 ] != blockType )
		{
			// Runs only while the last hot bar slot is still Air, so once four types are present
			// the bar stops changing here. The slot-0 test avoids shifting for the type already in
			// front.
			AddToHotBar( blockType );
		}

		// Always add matching blocks
		AddBlocks( blockType, 1 );

		// Update current block info
		if( blockType == CurrentBlock )
		{
			// Refreshes the icon only when the gained type is the selected one.
			UpdateCurrentBlockUI();
		}
	}

	/// <summary>
	/// Adds amount on top of the current stack. Unlike AddBlock, it applies no Dirt mapping and no
	/// Air, Leaves or Vines filtering.
	/// </summary>
	public void AddBlocks( BlockType type, int amount )
	{
		if( GetInventoryCount() >= INVENTORY_SIZE && GetNumBlocksOfType( type ) == 0 )
		{
			GameObject.Find( "HUD Message" ).GetComponent<HUDMessage>().ShowMessage( "Inventory Full" );
			return;
		}

		int num = GetNumBlocksOfType( type );
		ModifyBlockAmount( type, num + amount );
	}

	/// <summary>
	/// Takes one from the stack and returns true. When the type is absent or at zero, it returns
	/// false and changes nothing. A stack that reaches zero stays in the list.
	/// </summary>
	public bool RemoveBlock( BlockType type )
	{
		int num = GetNumBlocksOfType( type );

		if( num > 0 )
		{
			ModifyBlockAmount( type, num - 1 );

			if( type == CurrentBlock )
			{
				UpdateCurrentBlockUI();
			}

			return true;
		}
		else
		{
			return false;
		}
	}

	public bool ConsumeBlock()
	{
		// Removes one of the currently selected type; false means the player has none of it.
		return RemoveBlock( CurrentBlock );
	}

	/// <summary>
	/// Sum of all amounts, unlike GetInventoryCount, which counts stacks.
	/// </summary>
	public int GetTotalBlocks()
	{
		int total = 0;

		foreach( var entry in Blocks )
		{
			total += entry.Amount;
		}

		return total;
	}

	/// <summary>
	/// Counts stacks with a positive amount. Zero-amount entries left by RemoveBlock free a slot
	/// without leaving the list.
	/// </summary>
	public int GetInventoryCount()
	{
		int total = 0;

		foreach( var entry in Blocks )
		{
			if( entry.Amount > 0 )
			{
				total++;
			}
		}

		return total;
	}

	/// <summary>
	/// Returns the first matching stack's amount, or 0 when the type has no entry.
	/// </summary>
	public int GetNumBlocksOfType( BlockType type )
	{
		foreach( var entry in Blocks )
		{
			if( entry.Type == type )
			{
				return entry.Amount;
			}
		}

		return 0;
	}

	void ModifyBlockAmount( BlockType type, int amount )
	{
		ModifyBlockAmount( type, amount, true );
	}

	/// <summary>
	/// Sets rather than adds, so callers pass the final amount. An existing entry is removed and
	/// re-added with the new amount, which moves it to the end of Blocks and so to the end of the
	/// save file. With save false, as Load uses it, the file being read is not rewritten.
	/// </summary>
	void ModifyBlockAmount( BlockType type, int amount, bool save )
	{
		for( int i = 0; i < Blocks.Count; i++ )
		{
			BlockStack entry = Blocks[ i ];
			if( entry.Type == type )
			{
				Blocks.Remove( entry );
				Blocks.Add( new BlockStack( type, amount ) );

				if( save )
				{
					SaveInventory();
				}

				return;
			}
		}

		// Add the new entry
		Blocks.Add( new BlockStack( type, amount ) );

		if( save )
		{
			SaveInventory();
		}
	}

	/// <summary>
	/// Pushes a type into slot 0 and moves the others one slot right, dropping whatever was in the
	/// last slot. It does nothing if the type is already present. Example: [Dirt, Stone, Air, Air]
	/// plus Sand gives [Sand, Dirt, Stone, Air].
	/// </summary>
	public void AddToHotBar( BlockType blockType )
	{
		// Check the hotbar to see if it contains the block already
		for( int i = 0; i < HotBar.Length; i++ )
		{
			if( HotBar[ i ] == blockType )
			{
				// The hot bar contains the item already, don't add a new slot
				return;
			}
		}

		// Shift blocks down
		for( int i = HotBar.Length - 1; i >= 1; i-- )
		{
			if( HotBar[ i ] == blockType )
			{
				// The hot bar contains the item already, don't add a new slot
				return;
			}

			HotBar[ i ] = HotBar[ i - 1 ];
		}

		HotBar[ 0 ] = blockType;
	}

	/// <summary>
	/// Only Air is rejected; every other type counts as placeable.
	/// </summary>
	public static bool CanBePlaced( BlockType type )
	{
		switch( type )
		{
			case BlockType.Air:
				return false;
		}

		return true;
	}

	/// <summary>
	/// Refreshes the HUD icon, then switches weapon only when WeaponsManager maps the block to a
	/// weapon other than None.
	/// </summary>
	public void SetCurrentBlock( BlockType blockType )
	{
		CurrentBlock = blockType;
		UpdateCurrentBlockUI();

		// Handle weapon selection
		Weapon newWeapon = WeaponsManager.GetWeaponForBlock( blockType );

		if( newWeapon != Weapon.None )
		{
			weaponsManager.SelectWeapon( newWeapon );
		}
	}

	/// <summary>
	/// Looks up the HUD object named Current Block on every call, so that object must exist
	/// whenever the selection or the selected stack changes.
	/// </summary>
	void UpdateCurrentBlockUI()
	{
		// Get current block texture index
		UIImageButton currentBlock = GameObject.Find( "Current Block" ).GetComponent<UIImageButton>();

		// Set current block
		currentBlock.normalSprite = GetBlockIcon( CurrentBlock );
		currentBlock.hoverSprite = GetBlockIcon( CurrentBlock );
		currentBlock.pressedSprite = GetBlockIcon( CurrentBlock );

		// Refresh sprite state
		currentBlock.enabled = false;
		currentBlock.enabled = true;
	}

	/// <summary>
	/// Every type gets 4 hit points.
	/// </summary>
	public static float GetBlockHP( BlockType type )
	{
		switch( type )
		{
			default:
				return 4;
		}
	}

	/// <summary>
	/// Maps a type to its sprite name. Several types share a sprite (Ore and IronOre, and the stone
	/// and iron tools), and unlisted types fall back to their enum name.
	/// </summary>
	public static string GetBlockIcon( BlockType blockType )
	{
		switch( blockType )
		{
			case BlockType.Air:
				return "Air";

			case BlockType.Dirt:
				return "Dirt";

			case BlockType.Grass:
				return "GrassSide";

			case BlockType.Ore:
			case BlockType.IronOre:
				return "IronOre";

			case BlockType.Stone:
				return "Stone";

			case BlockType.Sand:
				return "Sand";

			case BlockType.Cactus:
				return "Cactus";

			case BlockType.Wood:
				return "WoodSide";

			case BlockType.Bench:
				return "BenchSide";

			case BlockType.Blaster:
				return "Blaster";

			case BlockType.StonePick:
			case BlockType.IronPick:
				return "Pick";

			case BlockType.Stick:
				return "Stick";

			case BlockType.Furnace:
				return "FurnaceSide";

			case BlockType.IronBar:
				return "IronBar";

			case BlockType.StoneAxe:
			case BlockType.IronAxe:
				return "Axe";

			case BlockType.StoneShovel:
			case BlockType.IronShovel:
				return "Shovel";

			case BlockType.Coal:
				return "CoalIcon";

			case BlockType.Glass:
				return "Glass";

			case BlockType.RedBricks:
				return "RedBricks";

			case BlockType.GreyBricks:
				return "GreyBricks";

			case BlockType.SandBricks:
				return "SandBricks";

			case BlockType.Concrete:
				return "Concrete";

			case BlockType.Road:
				return "Road";

			case BlockType.RoadLineVertical:
				return "RoadLineVertical";

			case BlockType.RoadLineHorizontal:
				return "RoadLineHorizontal";

			case BlockType.Pavement:
				return "Pavement";

			case BlockType.MetalWall:
				return "Metal";

			case BlockType.Snow:
				return "SnowSide";

			default:
				return blockType.ToString();
		}
	}

	/// <summary>
	/// Overwrites the file with one line per stack in list order: the enum name and the amount
	/// separated by a space, e.g. Dirt 12.
	/// </summary>
	void SaveInventory()
	{
		using( StreamWriter sw = new StreamWriter( BlockCache.GetDocumentsPath() + "_" + filename_inventory ) )
		{
			foreach( var entry in Blocks )
			{
				sw.WriteLine( entry.Type + " " + entry.Amount );
			}
		}
	}

	/// <summary>
	/// Reads the format SaveInventory writes; OpenOrCreate makes an empty file on first run, so the
	/// loop ends at once. Reading stops at the first empty line, and lines without exactly two
	/// space-separated parts are skipped. An unknown type name or a non-numeric amount throws out
	/// of Load after the finally block closes both streams.
	/// </summary>
	public void Load()
	{
		int lineCount = 0;

		FileStream fs = null;
		StreamReader sr = null;

		try
		{
			fs = new FileStream( BlockCache.GetDocumentsPath() + "_" + filename_inventory, FileMode.OpenOrCreate );
			sr = new StreamReader( fs );

			while( true )
			{
				string line = sr.ReadLine();

				if( string.IsNullOrEmpty( line ) )
				{
					break;
				}

				var split = line.Split( ' ' );

				if( split.Length == 2 )
				{
					BlockType type = (BlockType)System.Enum.Parse( typeof( BlockType ), split[ 0 ] );
					int amount = int.Parse( split[ 1 ] );

					ModifyBlockAmount( type, amount, false );
				}
			}

			// Make sure the player always has a blaster
			if( GetNumBlocksOfType( BlockType.Blaster ) == 0 )
			{
				// Added directly without saving, so the Blaster reaches the file only with the
				// next saved change.
				Blocks.Add( new BlockStack( BlockType.Blaster, 1 ) );
			}
		}
		finally
		{
			if( sr != null )
			{
				sr.Close();
			}

			if( fs != null )
			{
				fs.Close();
			}
		}
	}
}
