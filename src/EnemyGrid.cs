/*
 * Keeps the playing field of enemies as a list of columns, each a list of cells. Column 0 is the
 * head at the largest x, and even and odd columns differ in cell count and vertical offset.
 * Columns are filled from stage data and restored from undo snapshots, and the whole field is
 * moved in jumps. When a spell lands, a chain runs: its enemy is placed, then combo and bomb
 * checks run, then a cascade removes enemies cut off from the first enemy column, and the result
 * goes back to GameLayer. Animation callbacks come back by method name through SendMessage, and
 * counter fields track how many are still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class EnemyGrid : MonoBehaviour
{
		/// <summary>
		/// Shared instance returned by GetThis; initWithGameLayer sets it and Reset clears it.
		/// </summary>
		private static EnemyGrid enemyGrid;

		/// <summary>
		/// Drawing depths derived from zMaxEnemyZOrder in initWithGameLayer; every effect layer
		/// sits a fixed step below it.
		/// </summary>
		public int zMaxEnemyZOrder;
		public int zGridEnemyHit;
		public int zGridLightningParticles;
		public int zGridLightningDestruction;
		public int zGridExplosionAura;
		public int zGridExplosionLight;
		public int zGridExplosionDestruction;
		public int zGridCarnivorousPlant;
		public int zGridSoul;

		/// <summary>
		/// Columns of cells; a null cell is empty, and a column that is the WALL_COLUMN instance is
		/// a wall.
		/// </summary>
		private List<List<Enemy>> enemyGrid_;
		/// <summary>
		/// A single shared empty list. Every wall column in enemyGrid_ refers to this same
		/// instance, and columnType recognises walls by reference, not by content.
		/// </summary>
		private List<Enemy> WALL_COLUMN;
		public List<Enemy> selectedEnemies;
		public GameObject final_wall_obj;
		/// <summary>
		/// Live enemies per colour, indexed by the SpriteColor value up to kLastRealColor;
		/// enemyCount_ holds the total. Both change only through the increment and decrement
		/// methods or a full reset.
		/// </summary>
		private int[] colorCount_;
		private int enemyCount_;
		private int minimumEnemiesForCombo_;
		/// <summary>
		/// Set when the combo check and the bomb check have each finished; whichever finishes
		/// second starts the cascade check.
		/// </summary>
		private bool checkComboDidEnd_;
		private bool checkBombDidEnd_;
		/// <summary>
		/// Number of stage columns read so far; the next column read from stage data uses the key
		/// for this value plus one.
		/// </summary>
		public int lastPlistColumnCreated;
		/// <summary>
		/// Parity flag that isColumnEven combines with the index parity. Flipping it when a single
		/// column is added or removed at the head keeps each physical column's even or odd shape
		/// after all indexes shift by one.
		/// </summary>
		public bool firstGridColumnIsEven;
		private FinalWall finalWall_;
		private int enemiesDestroyedCount_;
		private int enemiesForChewingDestruction_;
		private int enemiesForElectricBarrierDestruction_;
	
		private Enemy comboOriginatingEnemy_;
		private List<Enemy> comboEnemies_;
		/// <summary>
		/// Count of combo destructions still running; enemyInComboDidEnd counts it down to zero.
		/// </summary>
		private int enemiesInCombo_;
	
		private Enemy cascadeOriginatingEnemy_;
		private List<Enemy> cascadeEnemies_;
		/// <summary>
		/// Count of cascade destructions still running; enemyInCascadeDidEnd counts it down to
		/// zero.
		/// </summary>
		private int enemiesInCascade_;
		private GameObject cascadeEndTarget_;
		private string cascadeEndSelector_;
	
		private int enemiesInBomb_;
		/// <summary>
		/// Number of bombs detonated by the current spell whose bombDidEnd callback has not arrived
		/// yet.
		/// </summary>
		private int bombsExploding_;
	
		/// <summary>
		/// PlayerData.exiledMinix at the start of the current combo; the difference at the end is
		/// reported to GameLayer.
		/// </summary>
		private int currentComboExiledMinixCount_;
	
		private bool treasureEnabledCombo_;
		private bool treasureEnabledCascade_;

		private bool isSpellRebounded_;
	
		/// <summary>
		/// Jump count of the current move; moveAllEnemiesDidFinish still reads it after the
		/// animation.
		/// </summary>
		private int jumps_;
		private int columnsOut_;
	
		private GameObject moveAllEnemiesEndTarget_;
		private string moveAllEnemiesEndSelector_;

		public bool isComboTutorialActive_;
		public bool isCascadeTutorialActive_;

		/// <summary>
		/// Number of enemy creations in flight in ReplaceHeadColumnWithArray, used to throttle
		/// spawning.
		/// </summary>
		private int creating_enemy;

		public AudioClip SFX_enemy_shield;
		public AudioClip SFX_spell_new_enemy;
		public AudioClip SFX_enemy_jump;
		public AudioClip SFX_enemy_growl;
		public AudioClip SFX_enemy_shock;

		/// <summary>
		/// Percent chance, checked every 1.5 s, that one random enemy plays an idle animation.
		/// </summary>
		int kGridEnemyRandomAnimationProb = 10;
		/// <summary>
		/// Seconds between consecutive combo destructions; the nth enemy waits n times this value.
		/// </summary>
		float kComboDelayBeetweenDestructions = 0.05f;


		/// <summary>
		/// Drops the cached instance so the next GetThis searches the scene again; OnDestroy calls
		/// this.
		/// </summary>
		public static void Reset ()
		{
				if (enemyGrid != null) {
						enemyGrid = null;
				}
		}
	
		/// <summary>
		/// Lazily finds the scene object named "EnemyGrid" and caches its component. Returns null
		/// while no such object exists.
		/// </summary>
		public static EnemyGrid GetThis ()
		{
				if (enemyGrid == null) {
						GameObject enemyGridObj = GameObject.Find ("EnemyGrid");
						if (enemyGridObj != null) {
								enemyGrid = enemyGridObj.GetComponent<EnemyGrid> ();
						}
				}
				return enemyGrid;
		}
	
		/// <summary>
		/// Centre x of a column. Columns advance toward smaller x from kMaxXPos, so column c spans
		/// kMaxXPos - (c+1)·width to kMaxXPos - c·width, and the centre is half a width inside that
		/// span.
		/// </summary>
		public float xPositionForColumn (int column)
		{
				float mininumPosFromCenterOfScreen = Config.kMaxXPos - column * Config.kGridWidth;
				float positionInGrid = mininumPosFromCenterOfScreen - Config.kGridWidth / 2.0f;
				return positionInGrid;
		}
	
		/// <summary>
		/// Top y for a column, lowered by a different configured amount for even and odd columns.
		/// This is what staggers alternating columns.
		/// </summary>
		public float maxYPositionForEvenColumn (bool even)
		{
				return even ? Config.kMaxYPos - Config.GetThis ().kGridMinYPosForEven : Config.kMaxYPos - Config.GetThis ().kGridMinYPosForOdd;
		}
		
		/// <summary>
		/// Returns a cell edge point used for collisions. With isRight it gives the cell's larger-x
		/// edge at the top of the cell. Otherwise it gives the smaller-x edge, pushed out by
		/// kColumnExtraCollisionWidth, at the top (isUp) or the bottom, each moved by half of
		/// kRowExtraCollisionHeight.
		/// </summary>
		public Vector2 pointForColumn (int column, int row, bool evenColumn, bool isUp, bool isRight)
		{
				float xPosition;
				float yPosition;
		
				if (isRight) {
						xPosition = Config.kMaxXPos - (column) * Config.kGridWidth;
						yPosition = maxYPositionForEvenColumn (evenColumn) - row * Config.kGridHeight + Config.kGridHeight / 2.0f;
				} else {
						if (isUp) {
								xPosition = Config.kMaxXPos - (column + 1) * Config.kGridWidth - Config.GetThis ().kColumnExtraCollisionWidth;
								yPosition = maxYPositionForEvenColumn (evenColumn) - row * Config.kGridHeight + Config.kGridHeight / 2.0f + Config.GetThis ().kRowExtraCollisionHeight / 2f;
						} else {
								xPosition = Config.kMaxXPos - (column + 1) * Config.kGridWidth - Config.GetThis ().kColumnExtraCollisionWidth;
								yPosition = maxYPositionForEvenColumn (evenColumn) - row * Config.kGridHeight - Config.kGridHeight / 2.0f - Config.GetThis ().kRowExtraCollisionHeight / 2f;
						}
				}
				return new Vector2 (xPosition, yPosition);
		}
	
		/// <summary>
		/// Inverse of the column x mapping, rounded to the nearest index and clamped at 0 below.
		/// There is no upper clamp, so a far-left x can give an index beyond the grid.
		/// </summary>
		private int columnForPositionX (float xPosition)
		{
				int column = (int)Mathf.Round ((Config.kMaxXPos - xPosition - Config.GetThis ().kColumnExtraCollisionWidth) / Config.kGridWidth);
				if (column < 0) {
						column = 0;
				}
				return column;
		}
	
		/// <summary>
		/// Converts y to a row for the given parity by rounding, then clamps it into 0..capacity-1.
		/// For an even column the capacity is kEnemiesForEvenColumn, so any y above the grid gives
		/// row 0 and any y below it gives the last row.
		/// </summary>
		private int rowForPositionY (float yPosition, bool even)
		{
				int row;
		
				if (even) {
						row = (int)Mathf.Round ((maxYPositionForEvenColumn (true) - yPosition + Config.kGridWidth / 2.0f) / Config.kGridHeight);
						if (row < 0) {
								row = 0;
						}
						if (row > Config.GetThis ().kEnemiesForEvenColumn - 1) {
								row = Config.GetThis ().kEnemiesForEvenColumn - 1;
						}
				} else {
						row = (int)Mathf.Round ((maxYPositionForEvenColumn (false) - yPosition + Config.kGridWidth / 2.0f) / Config.kGridHeight);
						if (row < 0) {
								row = 0;
						}
						if (row > Config.GetThis ().kEnemiesForOddColumn - 1) {
								row = Config.GetThis ().kEnemiesForOddColumn - 1;
						}
				}
		
				return row;
		}
	
		/// <summary>
		/// Returns (column, row) packed into a Vector2. The parity used for the row comes from the
		/// computed column.
		/// </summary>
		public Vector2 rowColForPosition (Vector2 pos)
		{
				int col = columnForPositionX (pos.x + 50);
				int row = rowForPositionY (pos.y + 50, isColumnEven (col));
				return new Vector2 (col, row);
		}
		
		/// <summary>
		/// Must run before any other grid method, because it creates the lists and the colour
		/// table. It reads the combo minimum from the stage data (key "EnemiesForCombo", 0 if
		/// absent) and starts the repeating idle-animation timer.
		/// </summary>
		public void initWithGameLayer ()
		{
				WALL_COLUMN = new List<Enemy> ();
		
				colorCount_ = new int[(int)Config.GetThis ().kLastRealColor + 1];
		
				// For example, if kMaxEnemiesForColumn were 10, this gives -40, and zGridEnemyHit
				// would be -42.
				zMaxEnemyZOrder = -(Config.GetThis ().kMaxEnemiesForColumn * 4);
				zGridEnemyHit = zMaxEnemyZOrder - 2;
				zGridLightningParticles = zMaxEnemyZOrder - 8;
				zGridLightningDestruction = zMaxEnemyZOrder - 10;
				zGridExplosionAura = zMaxEnemyZOrder - 16;
				zGridExplosionLight = zMaxEnemyZOrder - 14;
				zGridExplosionDestruction = zMaxEnemyZOrder - 12;
				zGridCarnivorousPlant = zMaxEnemyZOrder - 20;
				zGridSoul = zMaxEnemyZOrder - 30;
		
				enemyGrid = this;
				enemyGrid_ = new List<List<Enemy>> ();
				minimumEnemiesForCombo_ = MJsonTools.GetInt (GameLayer.GetThis ().stageDictionary, "EnemiesForCombo", 0);
				selectedEnemies = new List<Enemy> ();
				lastPlistColumnCreated = 0;
				enemiesForChewingDestruction_ = 0;
				enemiesForElectricBarrierDestruction_ = 0;
				resetColorCount ();
				// A wall kept from earlier is moved back to column 0 instead of being created
				// again.
				if (finalWall_ != null) {
						finalWall_.moveWallToColumn (0);
				}
				enemiesDestroyedCount_ = 0;
				firstGridColumnIsEven = false;
		
				comboOriginatingEnemy_ = null;
				comboEnemies_ = null;
				enemiesInCombo_ = 0;
		
				cascadeOriginatingEnemy_ = null;
				cascadeEnemies_ = null;
				enemiesInCascade_ = 0;
		
				bombsExploding_ = 0;
		
				cascadeEndTarget_ = null;
				cascadeEndSelector_ = null;
		
				treasureEnabledCombo_ = false;
				treasureEnabledCascade_ = false;
		
				columnsOut_ = 0;
				jumps_ = 0;
		
				moveAllEnemiesEndTarget_ = null;
				moveAllEnemiesEndSelector_ = null;

				isSpellRebounded_ = false;

				isComboTutorialActive_ = false;
				isCascadeTutorialActive_ = false;
				// Runs doRandomAnimationProbability every 1.5 s, starting after 1.5 s; OnDestroy
				// cancels it.
				InvokeRepeating ("doRandomAnimationProbability", 1.5f, 1.5f);
		}
	
		private void resetColorCount ()
		{
				for (int i = 0; i < ((int)Config.GetThis().kLastRealColor + 1); i++) {
						colorCount_ [i] = 0;
				}
		}

		/// <summary>
		/// Returns the live array, not a copy, so callers see later changes.
		/// </summary>
		public int[] ColorCount ()
		{
				return colorCount_;
		}
	
		private void OnDestroy ()
		{
				CancelInvoke ("doRandomAnimationProbability");
				Reset ();
		}
	
		private void incrementColorCountForColor (Config.SpriteColor spriteColor)
		{
				colorCount_ [(int)spriteColor]++;
				enemyCount_++;
		}
	
		public void decrementColorCountForColor (Config.SpriteColor spriteColor)
		{
				colorCount_ [(int)spriteColor]--;
				enemyCount_--;
		}
	
		private int colorCountForColor (Config.SpriteColor spriteColor)
		{
				return colorCount_ [(int)spriteColor];
		}
		
		/// <summary>
		/// Grid coordinate pair. isEqual compares column and row. hash packs them as
		/// column·kMaxEnemiesForColumn + row; with 10 per column, column 2 row 3 gives 23.
		/// </summary>
		public class GridPoint
		{
				public int column;
				public int row;
		
				public GridPoint (int initColumn, int initRow)
				{
						column = initColumn;
						row = initRow;
				}
		
				bool isEqual (object other)
				{
						if (other == this) {
								return true;
						}
						if ((other != null) && (other is GridPoint)) {
								return isEqualToGridPoint (other as GridPoint);
						}
						return false;
				}
		
				private bool isEqualToGridPoint (GridPoint otherGridPoint)
				{
						if (this == otherGridPoint) {
								return true;
						}
						return (column == otherGridPoint.column) && (row == otherGridPoint.row);
				}
		
				private int hash ()
				{
						return column * Config.GetThis().kMaxEnemiesForColumn + row;
				}
		}
	
	
		/// <summary>
		/// Returns the cell next to (column, row) in direction lat, with no bounds check. Higher
		/// column indexes are west. Even columns shift diagonal rows up by one: from even column 2
		/// row 3, NW is (3,2) and SW is (3,3); from an odd column, NW is (3,3) and SW is (3,4).
		/// </summary>
		private GridPoint neighbourGridPointAtColumn (int column, int row, Config.Latitude lat)
		{
				int newColumn = -1;
				int newRow = -1;
				int columnRowModifier = isColumnEven (column) ? -1 : 0;
		
				switch (lat) {
				case Config.Latitude.N:
						newColumn = column;
						newRow = row - 1;
				break;
				case Config.Latitude.S:
						newColumn = column;
						newRow = row + 1;
				break;
				case Config.Latitude.NW:
						newColumn = column + 1;
						newRow = row + columnRowModifier;
				break;
				case Config.Latitude.SW:
						newColumn = column + 1;
						newRow = row + columnRowModifier + 1;
				break;
				case Config.Latitude.NE:
						newColumn = column - 1;
						newRow = row + columnRowModifier;
				break;
				case Config.Latitude.SE:
						newColumn = column - 1;
						newRow = row + columnRowModifier + 1;
				break;
				}
				return new GridPoint (newColumn, newRow);
		}
	
		/// <summary>
		/// Keeps only neighbours whose row fits the target column's capacity and whose column is
		/// below kMaxNumOfColumns. Negative columns are not removed here; enemyAtColumn rejects
		/// them later.
		/// </summary>
		private List<GridPoint> neighbourGridPointsAtColumn (int column, int row)
		{
				List<GridPoint> neighbourGridPoints = new List<GridPoint> ();
				for (int i = 0; i <= (int)Config.GetThis().kLastLatitude; i++) {
						GridPoint newGridPoint = neighbourGridPointAtColumn (column, row, (Config.Latitude)i);
						int newColumMaxEnemies = isColumnEven (newGridPoint.column) ? Config.GetThis().kEnemiesForEvenColumn : Config.GetThis().kEnemiesForOddColumn;
						if ((newGridPoint.row >= 0) && (newGridPoint.row < newColumMaxEnemies) && (newGridPoint.column < Config.GetThis().kMaxNumOfColumns)) {
								neighbourGridPoints.Add (newGridPoint);
						}
				}
				return neighbourGridPoints;
		}
	
		/// <summary>
		/// Cells within range steps of (column, row), found by growing a set one ring at a time.
		/// Range 0 is the cell itself. Range 1 is the cell plus up to six neighbours. Range n adds
		/// the neighbours of every cell in the range n-1 set.
		/// </summary>
		private List<GridPoint> gridPointsAtColumn (int column, int row, int range)
		{
				if (range == 0) {
						List<GridPoint> gridPoints = new List<GridPoint> ();
						gridPoints.Add (new GridPoint (column, row));
						return gridPoints;
				}
		
				List<GridPoint> innerNeighbourGridPoints = gridPointsAtColumn (column, row, range - 1);
				List<GridPoint> outerNeighbourGridPoints = gridPointsAtColumn (column, row, range - 1);
				while (outerNeighbourGridPoints.Count > 0) {
						GridPoint gridPoint = outerNeighbourGridPoints [outerNeighbourGridPoints.Count - 1];
						outerNeighbourGridPoints.Remove (gridPoint);
						List<GridPoint> aroundGridPoints = neighbourGridPointsAtColumn (gridPoint.column, gridPoint.row);
						foreach (GridPoint aroundGridPoint in aroundGridPoints) {
								// Cells are compared by column and row, so a cell reached twice is
								// added only once.
								if (!innerNeighbourGridPoints.Exists (p => p.column == aroundGridPoint.column && p.row == aroundGridPoint.row)) {
										innerNeighbourGridPoints.Add (aroundGridPoint);
								}
						}
				}
				return innerNeighbourGridPoints;
		}

		/// <summary>
		/// Parity of index 0 is firstGridColumnIsEven, and the values alternate from there. In C#,
		/// -1 % 2 is -1, not 0, so negative indexes alternate the same way as positive ones.
		/// </summary>
		private bool isColumnEven (int column)
		{
				return (column % 2 == 0) ? firstGridColumnIsEven : !firstGridColumnIsEven;
		}
	
		public int ColumnCount ()
		{
				return enemyGrid_.Count;
		}
	
		/// <summary>
		/// Takes a pooled enemy object from CacheManager and sets its start point, target point and
		/// colour. It does not place the enemy in the grid; addEnemy does that.
		/// </summary>
		private Enemy enemyWithInitialPosition (Vector2 initialPosition, Vector2 finalPosition, Config.SpriteColor spriteColor)
		{
				GameObject newEnemyObj = CacheManager.GetThis().GetFromCache ("Enemy", "objects");
				Enemy enemy = newEnemyObj.GetComponent<Enemy> ();
				enemy.enemyWithInitialPosition (initialPosition, finalPosition, spriteColor);
				return enemy;
		}
	
		/// <summary>
		/// Adds columnAmount columns at the head, one at a time. Each column is read from the stage
		/// "Columns" entry; for example, after 4 columns it reads "Col05", or always "Col01" in
		/// infinite mode. An array gives the colours directly. A string is treated as a meta type
		/// and passed to randomEnemiesForColumn. A missing entry becomes a wall column. The new
		/// columns are positioned at indexes -1, -2 and so on, beyond the current head, until
		/// updateColumnIndexes renumbers everything.
		/// </summary>
		public IEnumerator insertColumnAmount (int columnAmount, bool infiniteColums)
		{
				for (int i=0; i<columnAmount; i++) {
			
						String col;

						if (infiniteColums) {
								col = "Col01";
						}
						else {
								col = "Col" + (lastPlistColumnCreated + 1).ToString ("00");
						}

						ArrayList columnArray = MJsonTools.GetKey<ArrayList> (GameLayer.GetThis ().stageDictionary, "Columns", col);
						if (columnArray == null) {
								string metaColumnType = MJsonTools.GetKey<string> (GameLayer.GetThis ().stageDictionary, "Columns", col);
								if (metaColumnType != null) {
										columnArray = randomEnemiesForColumn (-(i + 1), metaColumnType);
								}
						}
			
						// Only columns built from data advance lastPlistColumnCreated; wall
						// columns do not.
						if (columnArray != null) {
								insertVoidHeadColumn (-(i + 1));
								yield return StartCoroutine (ReplaceHeadColumnWithArray (columnArray, -(i + 1)));
								lastPlistColumnCreated++;
						} else {
								insertWallHeadColumn ();
						}
			
				}
				// Each head insertion shifts every index by one. An odd total therefore flips the
				// parity flag, and an even total leaves it as it is.
				if ((columnAmount % 2) == 1) {
						firstGridColumnIsEven = !firstGridColumnIsEven;
				}
				updateColumnIndexes ();
		}
	
		/// <summary>
		/// The column argument only chooses the capacity, through parity. The empty column is
		/// always inserted at index 0.
		/// </summary>
		private void insertVoidHeadColumn (int column)
		{
				int columnMaxEnemies = isColumnEven (column) ? Config.GetThis().kEnemiesForEvenColumn : Config.GetThis().kEnemiesForOddColumn;
				List<Enemy> newColumn = new List<Enemy> ();
				for (int row = 0; row < columnMaxEnemies; row++) {
						newColumn.Add (null);
				}
				enemyGrid_.Insert (0, newColumn);
		}
	
		/// <summary>
		/// Parity is taken for index Count, which is the index the new column will have.
		/// </summary>
		private void addVoidLastColumn ()
		{
				int columnMaxEnemies = isColumnEven (enemyGrid_.Count) ? Config.GetThis().kEnemiesForEvenColumn : Config.GetThis().kEnemiesForOddColumn;
				List<Enemy> newColumn = new List<Enemy> ();
				for (int row = 0; row < columnMaxEnemies; row++) {
						newColumn.Add (null);
				}
				enemyGrid_.Add (newColumn);
		}
	
		/// <summary>
		/// Fills the current head column, index 0, from an array of colour strings; an empty string
		/// leaves its cell empty. _column sets only the screen position of each new enemy. If the
		/// sizes differ, it logs an error and pauses the editor through Debug.Break.
		/// </summary>
		private IEnumerator ReplaceHeadColumnWithArray (ArrayList columnArray, int _column)
		{
				if (column (0).Count != columnArray.Count) {
						Debug.LogError ("FATAL ERROR in [replaceHeadColumnWithArray:enemyPositionColumn:]: Head column count (" + column (0).Count + ") doesn't match columnArray count (" + columnArray.Count + "). Check the current stage plist.");
						Debug.Break ();
				}
				int row = 0;
				foreach (string colorString in columnArray) {
						if (colorString != string.Empty) {
								// Waits a frame at a time while more than three creations are in
								// flight, which spreads spawning over several frames.
								while (creating_enemy > 3) {
										yield return StartCoroutine (Utils.GetThis().WaitForSeconds (0f));
								}
								creating_enemy++;
								Vector2 position = PositionForColumn (_column, row);
								Enemy enemy = enemyWithInitialPosition (position, position, Config.GetThis().SpriteColorForString (colorString));
								addEnemy (enemy, 0, row);
								yield return StartCoroutine(Utils.GetThis().WaitForSeconds(0f));
								creating_enemy--;
						}
			
						row++;
				}
		}
	
		/// <summary>
		/// Adds a reference to the shared wall list, not a new list.
		/// </summary>
		private void insertWallHeadColumn ()
		{
				enemyGrid_.Insert (0, WALL_COLUMN);
		}
	
		/// <summary>
		/// Writes each enemy's stored column and parity from its current index. It must run after
		/// any head insertion or removal, because those shift every index.
		/// </summary>
		private void updateColumnIndexes ()
		{
				int i = 0;
				foreach (List<Enemy> eColumn in enemyGrid_) {
						if (eColumn != WALL_COLUMN) {
								foreach (Enemy enemy in eColumn) {
										if (enemy != null) {
												enemy.column = i;
												enemy.columnIsEven = isColumnEven (i);
										}
								}
						}
						i++;
				}
		}
	
		public bool IsGridClear ()
		{
				return enemyCount_ == 0;
		}
	
		/// <summary>
		/// Counts the consecutive wall columns starting from index 0. The loop stops at an
		/// out-of-bounds index, so an all-wall grid returns its column count.
		/// </summary>
		public int WallColumns ()
		{
				int firstColumn = 0;
				while (columnType (firstColumn) == EnemyGridColumnType.Wall) {
						firstColumn++;
				}
				return firstColumn;
		}
	
		public void MoveWallToColumn (int column)
		{
				if (finalWall_ != null) {
						finalWall_.moveWallToColumn (column);
				}
		}
	
		/// <summary>
		/// Returns -1 for an empty grid; otherwise the index just after the leading walls.
		/// </summary>
		private int firstEnemyColumn ()
		{
				if (enemyGrid_.Count == 0) {
						return -1;
				}
				return WallColumns ();
		}
	
		private int firstValidEnemyColumn ()
		{
				return WallColumns ();
		}
	
		/// <summary>
		/// Returns null for out-of-range indexes, wall columns, out-of-range rows and empty cells
		/// alike.
		/// </summary>
		public Enemy enemyAtColumn (int column, int row)
		{
				if (column < 0 || column >= enemyGrid_.Count || columnType (column) == EnemyGridColumnType.Wall || (row < 0 || row >= enemyGrid_ [column].Count)) {
						return null;
				} 
				return (enemyGrid_ [column] [row]);
		}
	
		public List<Enemy> enemiesAtColumn (int column, int row, int range)
		{
		
				Enemy enemy;
				List<Enemy> neighbourEnemies = new List<Enemy> ();
		
				foreach (GridPoint neighbourGridPoint in gridPointsAtColumn(column, row, range)) {
						enemy = enemyAtColumn (neighbourGridPoint.column, neighbourGridPoint.row);
						if (enemy != null) {
								neighbourEnemies.Add (enemy);
						}
				}
				return neighbourEnemies;
		}

		/// <summary>
		/// Same as the overload above, but also leaves out enemies immune to warlockType.
		/// </summary>
		public List<Enemy> enemiesAtColumn (int column, int row, int range, Warlock.Type warlockType)
		{
				
				Enemy enemy;
				List<Enemy> neighbourEnemies = new List<Enemy> ();
				
				foreach (GridPoint neighbourGridPoint in gridPointsAtColumn(column, row, range)) {
						enemy = enemyAtColumn (neighbourGridPoint.column, neighbourGridPoint.row);
						if (enemy != null && !enemy.ImmuneToWarlockType (warlockType)) {
								neighbourEnemies.Add (enemy);
						}
				}
				return neighbourEnemies;
		}
	
		private List<Enemy> enemiesOfColor (Config.SpriteColor color)
		{
				List<Enemy> colorEnemies = new List<Enemy> ();
		
				for (int j=0; j<enemyGrid_.Count; j++) {
						if (columnType (j) == EnemyGridColumnType.Enemy) {
								foreach (Enemy enemy in enemyGrid_[j]) {
										if (enemy != null && enemy.spriteColor == color) {
												colorEnemies.Add (enemy);
										}
								}
						}
				}
				return colorEnemies;
		}
	
		/// <summary>
		/// Returns a list of the enemies only, without empty cells; invalid or wall columns give an
		/// empty list, never null.
		/// </summary>
		public List<Enemy> EnemiesAtColumn (int column)
		{
				List<Enemy> enemiesColumn = new List<Enemy> ();
				if (column < 0 || column >= enemyGrid_.Count || columnType (column) == EnemyGridColumnType.Wall) {
						return enemiesColumn;
				}
				foreach (Enemy enemyTest in enemyGrid_[column]) {
						Enemy enemy = enemyTest;
						if (enemy != null) {
								enemiesColumn.Add (enemy);
						}
				}
				return enemiesColumn;
		}
	
		public List<Enemy> enemiesArrayAtColumn (int column)
		{
				List<Enemy> enemiesColumn = new List<Enemy> ();
				for (int i = 0; i < Config.GetThis().kMaxEnemiesForColumn; i++) {
						enemiesColumn.Add (null);
				}
				if (column < 0 || column >= enemyGrid_.Count || columnType (column) == EnemyGridColumnType.Wall) {
						return enemiesColumn;
				}
				foreach (Enemy enemyTest in enemyGrid_[column]) {
						Enemy enemy = enemyTest;
						if (enemy != null) {
								enemiesColumn.Add (enemy);
						}
				}
				return enemiesColumn;
		}
		
		/// <summary>
		/// Collects enemies from columns columnA up to but not including columnB; out-of-range
		/// indexes add nothing.
		/// </summary>
		private List<Enemy> enemiesFromColumnA (int columnA, int columnB)
		{
				List<Enemy> enemies = new List<Enemy> ();
				for (int j=columnA; j<columnB; j++) {
						List<Enemy> columnEnemies = EnemiesAtColumn (j);
						if (columnEnemies.Count > 0) {
								foreach (Enemy enemy in columnEnemies) {
										enemies.Add (enemy);
								}
						}
				}
				return enemies;
		}
	
		/// <summary>
		/// Enemies in the last range columns, with range clamped to the grid size. With 10 columns
		/// and range 3, this is columns 7 to 9.
		/// </summary>
		public List<Enemy> enemiesAtLastColumns (int range)
		{
				if (enemyGrid_.Count < range) {
						range = enemyGrid_.Count;
				}
				return enemiesFromColumnA (enemyGrid_.Count - range, ColumnCount ());
		}
	
		public List<Enemy> AllEnemies ()
		{
				return enemiesFromColumnA (firstValidEnemyColumn (), ColumnCount ());
		}
	
		/// <summary>
		/// The list is replaced after every enemy has been told to unselect, so no reference to the
		/// old selection stays.
		/// </summary>
		public void UnselectAllEnemies ()
		{
				foreach (Enemy curSelectedEnemy in selectedEnemies) {
						curSelectedEnemy.unselect ();
				}
				selectedEnemies = new List<Enemy> ();
		}
	
		private void addEnemyToSelected (Enemy enemy)
		{
				enemy.Select ();
				selectedEnemies.Add (enemy);
		}

		/// <summary>
		/// color is a SpriteColor index. The selection succeeds only if some enemy of that colour
		/// exists and the warlock has no immunity for its category: white, grey, the two bomb
		/// colours, or the other colours. Only on success is the previous selection cleared and
		/// replaced.
		/// </summary>
		public bool selectEnemiesForColor (int color, Warlock.Type warlock)
		{
				bool successfulSelection = false;
				if (colorCount_ [color] > 0) {
						if (color == (int)Config.SpriteColor.White) {
								successfulSelection = !Warlock.WhiteImmunityForWarlock(warlock);
						} else if (color == (int)Config.SpriteColor.Grey) {
								successfulSelection = !Warlock.GreyImmunityForWarlock(warlock);
						} else if ((color == (int)Config.SpriteColor.Bomb) || (color == (int)Config.SpriteColor.Bomb2)) {
								successfulSelection = !Warlock.BombImmunityForWarlock(warlock);
						} else {
								successfulSelection = !Warlock.ColorImmunityForWarlock(warlock);
						}
				}

				if (successfulSelection) {
						UnselectAllEnemies ();
						foreach (Enemy enemy in enemiesOfColor((Config.SpriteColor)color)) {
								addEnemyToSelected (enemy);
						}
				}
				return successfulSelection;
		}
	
		/// <summary>
		/// Clears the selection, waits through one Utils wait before selecting, then selects
		/// enemies within range of the cell that are not immune.
		/// </summary>
		public IEnumerator selectEnemiesForColumn (int column, int row, int range, Warlock.Type warlockType)
		{
				UnselectAllEnemies ();
				yield return StartCoroutine (Utils.GetThis().WaitForSeconds (0));
				if (enemyCount_ > 0) {
						foreach (Enemy neighbourEnemies in enemiesAtColumn(column, row, range, warlockType)) {
								addEnemyToSelected (neighbourEnemies);
						}
				}
		}

		/// <summary>
		/// Shows a shield on each immune enemy and turns off its Collider2D. The shield sound plays
		/// once, and only if at least one enemy is immune.
		/// </summary>
		public void inmunityOpacityEnemiesForWarlock (Warlock.Type warlockType)
		{
				bool immunityForWarlock = false;
				foreach (Enemy enemy in AllEnemies()) {
						if (enemy.ImmuneToWarlockType (warlockType)) {
								immunityForWarlock = true;
								enemy.showShieldWithFade();
								enemy.GetComponent<Collider2D>().enabled = false;
						}
				}
				if (immunityForWarlock) {
						AudioManager.PlaySound(SFX_enemy_shield);
				}
		}

		/// <summary>
		/// Turns colliders back on and fades shields out for every enemy, not only the ones that
		/// were immune.
		/// </summary>
		public void finishInmunityOpacity ()
		{
				foreach (Enemy enemy in AllEnemies()) {
						StartCoroutine(enemy.removeShieldWithFade());
						enemy.GetComponent<Collider2D>().enabled = true;
				}
		}

		public void selectEnemiesForLastColumns (int columns)
		{
				foreach (Enemy enemy in enemiesAtLastColumns(columns)) {
						addEnemyToSelected (enemy);
				}
		}
	
		private Enemy centerMostEnemy ()
		{
				return centerMostEnemyNotImmuneToWarlock (null);
		}

		/// <summary>
		/// Searches in growing rings around the middle column and a fixed row derived from
		/// kMaxNumOfColumns. Ring i first checks columns centerColumn down to centerColumn-i, then
		/// centerColumn+1 up to centerColumn+i. In each column it checks rows centerRow up to
		/// centerRow+i, then centerRow-1 down to centerRow-i. For i = 1 this is columns c and c-1,
		/// rows r, r+1 and r-1, and then column c+1.
		/// </summary>
		public Enemy centerMostEnemyNotImmuneToWarlock (Warlock warlock)
		{

				if (enemyCount_ == 0) {
						return null;
				}
		
				int firstColumn = firstEnemyColumn ();
		
				if (firstColumn == -1) {
						Debug.Log ("FATAL ERROR in [enemyGrid centerMostEnemy]: enemyCount is " + enemyCount_ + ", but the grid is empty.");
				}
		
				// Middle of the span from the first enemy column to the end. For example, first
				// column 2 and 8 columns give 2 + 6/2 = 5.
				int centerColumn = firstColumn + (ColumnCount () - firstColumn) / 2;
				centerColumn = centerColumn < 0 ? 0 : centerColumn;

				int centerRow = Config.GetThis().kMaxNumOfColumns / 2 - 1;

				for (int i = 1; i < (Config.GetThis().kMaxNumOfColumns / 2 + 1); i++) {
						for (int col = centerColumn; col >= centerColumn - i; col--) {
						//travel down
								if (col >= firstColumn && columnType (col) == EnemyGridColumnType.Enemy) {
										for (int k = centerRow; k <= (centerRow + i); k++) {
												if ((k < column (col).Count) && !IsVoidEnemyAtColumn (col, k) && enemyAtColumn (col, k) != null && !enemyAtColumn (col, k).immuneToWarlock (warlock)) {
														return enemyAtColumn (col, k);
												}
										}
										//travel up
										for (int k = centerRow - 1; k >= (centerRow - i); k--) {
												if ((k >= 0) && !IsVoidEnemyAtColumn (col, k) && enemyAtColumn (col, k) != null && !enemyAtColumn (col, k).immuneToWarlock (warlock)) {
														return enemyAtColumn (col, k);
												}
										}
								}
						}
			
						for (int col = centerColumn + 1; col <= centerColumn + i; col++) {
								if ((col < ColumnCount ()) && (columnType (col) == EnemyGridColumnType.Enemy)) {
										for (int k = centerRow; k <= (centerRow + i); k++) {
												if ((k < column (col).Count) && !IsVoidEnemyAtColumn (col, k) && enemyAtColumn (col, k) != null && !enemyAtColumn (col, k).immuneToWarlock (warlock)) {
														return enemyAtColumn (col, k);
												}
										}
										for (int k = centerRow - 1; k >= (centerRow - i); k--) {
												if ((k >= 0) && !IsVoidEnemyAtColumn (col, k) && enemyAtColumn (col, k) != null && !enemyAtColumn (col, k).immuneToWarlock (warlock)) {
														return enemyAtColumn (col, k);
												}
										}
								}
						}
				}
				// If nothing was found for a warlock, this calls centerMostEnemy, which calls back
				// here with a null warlock.
				Enemy fallBackEnemy = (warlock != null) ? centerMostEnemy () : null;
				if (fallBackEnemy != null) {
						return fallBackEnemy;
				} 
				return null;
		}
		
		/// <summary>
		/// Returns (column, row), not a screen point. With no enemies it returns a value just past
		/// the grid's maximum corner. Otherwise it steps back from the column range places before
		/// the last one until it reaches a column that is not empty. It then takes the first
		/// occupied row in the order 4, 3, 5, 2, 6, 1, 7, 0, 8, 9, falling back to row 4.
		/// </summary>
		private Vector2 optimalSelectionStartWithRange (int range)
		{
				if (enemyCount_ == 0) {
						return new Vector2 (Config.kMaxXPos + 1, Config.kMaxYPos + 1);
				}
				
				int targetColumn = enemyGrid_.Count - 1 - range;
				if (targetColumn < 0) {
						targetColumn = 0;
				}
				while ((columnType (targetColumn) == EnemyGridColumnType.Void)) {
						targetColumn--;
				}
				int[] baseTargetRowArray = new int[] {4, 3, 5, 2, 6, 1, 7, 0, 8, 9};
				int targetRow = 4;
				for (int i = 0; i < baseTargetRowArray.Length; i++) {
						if (!IsVoidEnemyAtColumn (targetColumn, baseTargetRowArray [i])) {
								targetRow = baseTargetRowArray [i];
								break;
						}
				}
				return new Vector2 (targetColumn, targetRow);
		}
	
		/// <summary>
		/// Places the enemy a spell produced, clears its treasure and starts the combo, bomb and
		/// cascade chain. The enemy is recorded as the origin used for treasure placement.
		/// </summary>
		private void addSpellEnemy (Enemy enemy, int column, int row)
		{
				comboOriginatingEnemy_ = enemy;

				AudioManager.PlaySound(SFX_spell_new_enemy);

				addEnemy (enemy, column, row);
				enemy.hasTreasure = false;		
				checkComboBombCascadeForColumn (column, row);
		}
	
		/// <summary>
		/// Adds empty columns at the end until column exists, so a spell enemy can land past the
		/// last column. The enemy takes its indexes and parity, is counted by colour, and is made a
		/// child of the grid so it moves with it.
		/// </summary>
		private void addEnemy (Enemy enemy, int column, int row)
		{
				while (column >= enemyGrid_.Count) {
						addVoidLastColumn ();
				}
				enemyGrid_ [column] [row] = enemy;
		
				if (enemy != null) {
						enemy.column = column;
						enemy.row = row;
						enemy.columnIsEven = isColumnEven (column);
						incrementColorCountForColor (enemy.spriteColor);
						enemy.transform.parent = transform;
				}
		}
	
		/// <summary>
		/// Drops a spell enemy into the first non-wall column at the row matching posY. It tries
		/// that cell, then the one above, then the one below, and does nothing if all three are
		/// taken. The enemy starts at posY and moves to the cell centre.
		/// </summary>
		public void insertEnemyWithSpellY (float posY, Config.SpriteColor spriteColor)
		{
		
				int targetColumn = firstValidEnemyColumn ();
				bool columnIsEven = isColumnEven (targetColumn);
				int targetRow = rowForPositionY (posY, columnIsEven);
		
				if (IsVoidEnemyAtColumn (targetColumn, targetRow)) {
						Vector2 centerPositionForTargetColumnAndRow = PositionForColumn (targetColumn, targetRow);
						addSpellEnemy (enemyWithInitialPosition (new Vector2 (centerPositionForTargetColumnAndRow.x, posY), centerPositionForTargetColumnAndRow, spriteColor), targetColumn, targetRow);
				} else if ((targetRow > 0) && IsVoidEnemyAtColumn (targetColumn, targetRow - 1)) {
						Vector2 centerPositionForTargetColumnAndRow = PositionForColumn (targetColumn, targetRow - 1);
						addSpellEnemy (enemyWithInitialPosition (new Vector2 (centerPositionForTargetColumnAndRow.x, posY), centerPositionForTargetColumnAndRow, spriteColor), targetColumn, targetRow - 1);
				} else if ((targetRow < (enemyGrid_[targetColumn].Count - 1)) && IsVoidEnemyAtColumn (targetColumn, targetRow + 1)) {
						Vector2 centerPositionForTargetColumnAndRow = PositionForColumn (targetColumn, targetRow + 1);
						addSpellEnemy (enemyWithInitialPosition (new Vector2 (centerPositionForTargetColumnAndRow.x, posY), centerPositionForTargetColumnAndRow, spriteColor), targetColumn, targetRow + 1);
				}
		}
	
	
		/// <summary>
		/// An empty cell skips straight to the final step. Otherwise both flags are cleared before
		/// the two checks start, because each check may finish at once and test the other's flag.
		/// </summary>
		private void checkComboBombCascadeForColumn (int col, int row)
		{
				Enemy enemy = enemyAtColumn (col, row);
				if (enemy == null) {
						checkComboBombCascadeDidEnd ();
						return;
				}
		
				checkComboDidEnd_ = false;
				checkBombDidEnd_ = false;
		
				checkComboWithEnemy (enemy);
				checkBombWithEnemy (enemy);
		}

		/// <summary>
		/// Resets the destroyed count and records the exiled baseline. It then takes the enemies
		/// connected to this one by colour. A combo needs at least minimumEnemiesForCombo_ of them;
		/// with fewer, the combo part ends at once.
		/// </summary>
		private void checkComboWithEnemy(Enemy enemy)
		{
				enemiesDestroyedCount_ = 0;
				currentComboExiledMinixCount_ = PlayerData.GetThis().exiledMinix;
				comboEnemies_ = enemy.colorConnectedEnemies();
				int count = comboEnemies_.Count;
				if (count >= minimumEnemiesForCombo_) {
						if(isSpellRebounded_){
							ComboMessage.GetThis().Init(-1);
						}
						enemiesDestroyedCount_ = count;
						comboWithEnemies(comboEnemies_);
				} else {
						checkComboDidEnd();
				}
		}
	
		/// <summary>
		/// Starts a staggered destruction for each enemy, so the third waits 0.15 s, and counts
		/// each one into enemiesInCombo_. In the tutorial, the balloon fade and delays are added to
		/// every wait. Any enemy with treasure marks the combo for a treasure reward.
		/// </summary>
		private void comboWithEnemies (List<Enemy> enemies)
		{
				treasureEnabledCombo_ = false;
				enemiesInCombo_ = 0;
				foreach (Enemy enemy in enemies) {
						if (enemy.hasTreasure) {
								treasureEnabledCombo_ = true;
						}
						enemiesInCombo_++;
						if (isComboTutorialActive_) {
								((TutorialBasicLayer)GameLayer.GetThis()).ShowComboTutorialMessage ();
								StartCoroutine (enemy.ComboDestructionWithEndTarget (gameObject, "enemyInComboDidEnd", ((TutorialBasicLayer)GameLayer.GetThis ()).tutorialBalloonFadeDuration + ((TutorialBasicLayer)GameLayer.GetThis ()).tutorialDelayBeforeBalloonShow + ((TutorialBasicLayer)GameLayer.GetThis ()).tutorialDelayBeforeComboDestruction + kComboDelayBeetweenDestructions * enemiesInCombo_));
						} else {
								StartCoroutine (enemy.ComboDestructionWithEndTarget (gameObject, "enemyInComboDidEnd", kComboDelayBeetweenDestructions * enemiesInCombo_));
						}
				}	
				isComboTutorialActive_ = false;
		}
	
		private void enemyInComboDidEnd ()
		{
				enemiesInCombo_--;
				if (enemiesInCombo_ == 0) {
						comboDidEnd ();
				}
		}
	
		/// <summary>
		/// Treasure is placed at the originating spell enemy's stored column and row, sized by the
		/// number destroyed in the combo.
		/// </summary>
		private void comboDidEnd ()
		{
		
				if (treasureEnabledCombo_) {
						treasureEnabledCombo_ = false;
						GameLayer.GetThis ().treasureLayer.AddTreasureWithEnemies (enemiesDestroyedCount_, comboOriginatingEnemy_.column, comboOriginatingEnemy_.row, true);
				}
				comboEnemies_ = null;
				checkComboDidEnd ();
		}
	
		private void checkComboDidEnd ()
		{
				isSpellRebounded_ = false;
				checkComboDidEnd_ = true;
				if (checkBombDidEnd_) {
						CheckCascadeWithEndTarget (gameObject, "checkComboBombCascadeDidEnd");
				}
		}
	
		/// <summary>
		/// Detonates every neighbouring bomb that is not already dying, and counts each one. With
		/// no bombs, the bomb part ends at once; otherwise bombDidEnd counts them down.
		/// </summary>
		private void checkBombWithEnemy (Enemy enemy)
		{
		
				List<Enemy> neighbours = enemy.neighbours ();
				foreach (Enemy neighbour in neighbours) {
						if (neighbour.status != Enemy.Status.Dying && neighbour.isBomb()) {
								bombsExploding_++;
								neighbour.detonateBombWithEndTarget (gameObject, "bombDidEnd");
						}
				}
		
				if (bombsExploding_ == 0) {
						checkBombDidEnd ();
				}
		}
	
		private void bombDidEnd ()
		{
				bombsExploding_--;
				if (bombsExploding_ == 0) {
						checkBombDidEnd ();
				}
		}
	
		private void checkBombDidEnd ()
		{
				checkBombDidEnd_ = true;
				if (checkComboDidEnd_) {
						CheckCascadeWithEndTarget (gameObject, "checkComboBombCascadeDidEnd");
				}
		}
	
		/// <summary>
		/// Defers the request, storing only the target, when both enemiesInCascade_ and
		/// enemiesInBomb_ are nonzero. Otherwise it trims empty trailing columns, recomputes
		/// connectivity and collects enemies cut off from the first enemy column. If there are any,
		/// it destroys them and notifies later from cascadeDidEnd. If there are none, or the grid
		/// has fewer than two columns, it notifies the target at once. A null target is allowed.
		/// </summary>
		public void CheckCascadeWithEndTarget (GameObject target, string selector)
		{
				// Podría haber una bomba que st ejecutando dentro del cascade.
		
				if (enemiesInCascade_ != 0 && enemiesInBomb_ != 0) {
						cascadeEndTarget_ = target;
						cascadeEndSelector_ = selector;
				} else {
						removeLastVoidColumns ();
						recalculateConnectedEnemies ();
						enemiesInCascade_ = 0;
						if (enemyGrid_.Count < 2) {
								if (target != null) {         
										target.SendMessage (selector);
								}
								return;
						}
						cascadeEnemies_ = notConnectedEnemies ();
						if (cascadeEnemies_.Count > 0) {
								cascadeEndTarget_ = target;
								cascadeEndSelector_ = selector;
								cascadeOriginatingEnemy_ = cascadeEnemies_ [0];
								cascadeWithEnemies (cascadeEnemies_);
						} else if (target != null) {
								target.SendMessage (selector);
						}
				}
		}
	
		/// <summary>
		/// Marks as connected every enemy reachable through neighbours from the first enemy column.
		/// That column's enemies seed a stack, and each enemy taken from the stack adds its
		/// not-yet-seen neighbours.
		/// </summary>
		private void recalculateConnectedEnemies ()
		{
				Enemy enemy, neighbour;
				int firstColumn, latitude;
		
				firstColumn = firstEnemyColumn ();

				if (firstColumn == -1) {
						return;
				}
				if (firstColumn >= enemyGrid_.Count) {
						return;
				}

				for (int c = firstColumn + 1; c < ColumnCount (); c++) {
						for (int i = 0; i < column (c).Count; i++) {
								enemy = enemyAtColumn (c, i);
								if (enemy != null) {
										enemy.connected = false;
								}
						}
				}
		
				List<Enemy> connectedSolvedEnemies = new List<Enemy> ();
				List<Enemy> connectedUnsolvedEnemies = new List<Enemy> ();
				for (int i = 0; i < column (firstColumn).Count; i++) {
						enemy = enemyAtColumn (firstColumn, i);
						if (enemy != null) {
								enemy.connected = true;
								connectedSolvedEnemies.Add (enemy);
								connectedUnsolvedEnemies.Add (enemy);
						}
				}
		
				while (connectedUnsolvedEnemies.Count > 0) {
						enemy = connectedUnsolvedEnemies [connectedUnsolvedEnemies.Count - 1];
						connectedUnsolvedEnemies.Remove (enemy);
						
						for (latitude = 0; latitude <= (int)Config.GetThis().kLastLatitude; latitude++) {
								neighbour = enemy.neighbourWithLatitude ((Config.Latitude)latitude);
								if (neighbour != null && !connectedSolvedEnemies.Contains (neighbour)) {
										neighbour.connected = true;
										connectedSolvedEnemies.Add (neighbour);
										connectedUnsolvedEnemies.Add (neighbour);
								}
						}
				}
		}
	
		/// <summary>
		/// Enemies in columns after the first enemy column that the last connectivity pass left
		/// unmarked. It depends on recalculateConnectedEnemies having just run.
		/// </summary>
		private List<Enemy> notConnectedEnemies ()
		{
				Enemy enemy = null;
				List<Enemy> enemies = new List<Enemy> ();
		
				int firstColumn = firstValidEnemyColumn ();
		
				for (int c = firstColumn + 1; c < ColumnCount (); c++) {
						for (int i = 0; i < column (c).Count; i++) {
								enemy = enemyAtColumn (c, i);
								if (enemy != null && !enemy.connected) {
										enemies.Add (enemy);
								}
						}
				}
				return enemies;
		}
	
		/// <summary>
		/// Each enemy gets its position in the list as an index for its own destruction timing. Any
		/// enemy carrying treasure enables a treasure reward for the cascade.
		/// </summary>
		private void cascadeWithEnemies (List<Enemy> enemies)
		{
		
				treasureEnabledCascade_ = false;
				enemiesInCascade_ = 0;
		
				int i = 0;
				foreach (Enemy enemy in enemies) {
						if (enemy.hasTreasure) {
								treasureEnabledCascade_ = true;
						}
						enemiesInCascade_++;

						if (isCascadeTutorialActive_) {
								((TutorialBasicLayer)GameLayer.GetThis()).ShowCascadeTutorialMessage();				StartCoroutine(enemy.tutorialCascadeDestructionWithIndex (i, gameObject, "enemyInCascadeDidEnd", ((TutorialBasicLayer)GameLayer.GetThis()).tutorialBalloonFadeDuration * 2 + ((TutorialBasicLayer)GameLayer.GetThis()).tutorialDelayBeforeBalloonShow + ((TutorialBasicLayer)GameLayer.GetThis()).tutorialDelayBeforeCascadeDestruction));
						}
						else {
								StartCoroutine(enemy.cascadeDestructionWithIndex (i, gameObject, "enemyInCascadeDidEnd"));
						}
						i++;		
				}
				isCascadeTutorialActive_ = false;
		}
	
		private void enemyInCascadeDidEnd ()
		{
				enemiesInCascade_--;
				if (enemiesInCascade_ == 0) {
						cascadeDidEnd ();
				}
		}
	
		/// <summary>
		/// The treasure cell comes from the originating enemy's current world position converted
		/// back to a grid cell, not from its stored indexes. The cascade count is added to the
		/// spell's destroyed total before the stored target is notified and cleared.
		/// </summary>
		private void cascadeDidEnd ()
		{
				removeLastVoidColumns ();
		
				if (treasureEnabledCascade_ && cascadeOriginatingEnemy_ != null) {
						int cascadeOriginatingEnemyColumn = columnForPositionX (cascadeOriginatingEnemy_.transform.position.x);
						int cascadeOrignatingEnemyRow = rowForPositionY (cascadeOriginatingEnemy_.transform.position.y, isColumnEven (cascadeOriginatingEnemyColumn));
						GameLayer.GetThis ().treasureLayer.AddTreasureWithEnemies (cascadeEnemies_.Count, cascadeOriginatingEnemyColumn, cascadeOrignatingEnemyRow, false);
				}
				enemiesDestroyedCount_ += cascadeEnemies_.Count;
				cascadeEnemies_ = null;
				
				if (cascadeEndTarget_ != null) {
						cascadeEndTarget_.SendMessage (cascadeEndSelector_);
				}
				cascadeEndTarget_ = null;
				cascadeEndSelector_ = null;
		}
	
		/// <summary>
		/// Last step of the spell chain. It reports how many were exiled since the combo began,
		/// shows the combo message if enough enemies were destroyed, and resets the count before
		/// telling GameLayer that the collision has been handled.
		/// </summary>
		private void checkComboBombCascadeDidEnd ()
		{

				GameLayer.GetThis().comboDidEndWithEnemyCount(PlayerData.GetThis().exiledMinix - currentComboExiledMinixCount_);
				checkComboMessage();
				enemiesDestroyedCount_ = 0;
				GameLayer.GetThis().spellCollisionDidEnd();
		}
	
		/// <summary>
		/// Order matters: the range check comes first, then the wall check by reference, then the
		/// emptiness check.
		/// </summary>
		private EnemyGridColumnType columnType (int column)
		{
				if (column < 0 || column >= enemyGrid_.Count) {
						return EnemyGridColumnType.OutOfBounds;
				}
		
				List<Enemy> eColumn = enemyGrid_ [column];
				if (eColumn == WALL_COLUMN) {
						return EnemyGridColumnType.Wall;
				} 
				if (isColumnVoid (column)) {
						return EnemyGridColumnType.Void;
				} 
				return EnemyGridColumnType.Enemy;
		}
	
		private bool isColumnVoid (int column)
		{
				if (enemyGrid_ [column] == WALL_COLUMN) {
						return false;
				}
		
				foreach (Enemy enemy in enemyGrid_[column]) {
						if (enemy != null) {
								return false;
						}
				}
				return true;
		}
	
		private List<Enemy> column (int column)
		{
				return (enemyGrid_ [column]);
		}
		
		/// <summary>
		/// Starts at the last column. EnemiesAtColumn returns nothing for indexes past the end, so
		/// only that column's enemies are returned.
		/// </summary>
		public List<Enemy> enemiesForGameOver ()
		{
				return enemiesFromColumnA (enemyGrid_.Count - 1, Config.GetThis().kMaxNumOfColumns + 1);
		}
	
		/// <summary>
		/// Enemies are gathered into a separate list before removeFromGrid is called on each, so
		/// the loop does not enumerate the grid's own list while those calls run. Wall and empty
		/// columns are just dropped.
		/// </summary>
		private void removeColumn (int _column)
		{
				if (_column >= 0 && _column < ColumnCount ()) {
						if (columnType (_column) == EnemyGridColumnType.Enemy) {
								List<Enemy> columnToRemove = new List<Enemy> ();
								foreach (Enemy enemy in column(_column)) {
										if (enemy != null) {
												columnToRemove.Add (enemy);
										}
								}
								foreach (Enemy enemy in columnToRemove) {
										enemy.removeFromGrid ();
								}
						}
						enemyGrid_.RemoveAt (_column);
				}
		}
	
		/// <summary>
		/// Shifts every index down by one, so the parity flag flips and the enemies are renumbered.
		/// </summary>
		private void removeHeadColumn ()
		{
				removeColumn (0);
				firstGridColumnIsEven = !firstGridColumnIsEven;
				updateColumnIndexes ();
		}
	
		private void removeLastColumn ()
		{
				removeColumn (ColumnCount () - 1);
		}
	
		private void removeLastVoidColumns ()
		{
				while ((ColumnCount () > 0) && (columnType (ColumnCount () - 1) == EnemyGridColumnType.Void)) {
						removeLastColumn ();
				}
		}
	
		/// <summary>
		/// Sums counts only up to kLastValidColor, so colours above it in the table are not
		/// counted.
		/// </summary>
		public int ColorEnemyCount ()
		{
				int colorEnemies = 0;
				for (int i = 0; i < ((int)Config.GetThis().kLastValidColor + 1); i++) {
						colorEnemies += colorCount_ [i];
				}
				return colorEnemies;
		}
	
		private bool IsVoidEnemyAtColumn (int column, int row)
		{
				return enemyAtColumn (column, row) == null;
		}
	
		/// <summary>
		/// Clears only the grid cell; the colour and enemy counts are left unchanged.
		/// </summary>
		public void setVoidEnemyAtColumn (int column, int row)
		{
				if (!IsVoidEnemyAtColumn (column, row)) {
						enemyGrid_ [column] [row] = null;
				}
		}
 	
		private void setVoidEnemy (Enemy enemy)
		{
				setVoidEnemyAtColumn (enemy.column, enemy.row);
		}
	
		/// <summary>
		/// Cell centre: x from the column, y stepping down by row from the top of that column's
		/// parity.
		/// </summary>
		public Vector2 PositionForColumn (int column, int row)
		{
				return new Vector2 (xPositionForColumn (column), maxYPositionForEvenColumn (isColumnEven (column)) - row * Config.kGridHeight);
		}
		
		/// <summary>
		/// Builds the same key insertColumnAmount would read next. Returns true when the stage data
		/// has no array for that key.
		/// </summary>
		public bool IsNextJumpWall ()
		{
				
				if (GameLayer.GetThis () == null) {
						return false;
				}
				
				string col = "Col" + (lastPlistColumnCreated + 1).ToString ("00");
				
				ArrayList columnArray = MJsonTools.GetKey<ArrayList> (GameLayer.GetThis ().stageDictionary, "Columns", col);
		
				return (columnArray == null);
		}
	
		/// <summary>
		/// Positive jumps first move the wall by up to the number of leading wall columns; the rest
		/// are passed on as hidden enemy columns. For example, 3 jumps with 1 wall column give 1
		/// wall jump and 2 hidden columns. Negative jumps beyond the wall count become columnsOut_.
		/// For example, -5 with 2 walls gives columnsOut_ 3 and wallJumps -2. The target is
		/// notified by selector when the move finishes.
		/// </summary>
		public IEnumerator moveAllEnemiesWithJumps (int jumps, GameObject target, string selector)
		{
		
				moveAllEnemiesEndTarget_ = target;
				moveAllEnemiesEndSelector_ = selector;
		
				jumps_ = jumps;
				columnsOut_ = 0;
		
				int wallJumps = 0;
				int hiddenEnemyColumns = 0;
				int _wallColumns = WallColumns ();
		
				if (jumps_ > 0) {
						wallJumps = (jumps_ > _wallColumns) ? _wallColumns : jumps_;
						hiddenEnemyColumns = jumps_ - wallJumps;
				} else {
						columnsOut_ = (-jumps_) - _wallColumns;
						columnsOut_ = (columnsOut_ < 0) ? 0 : columnsOut_;
						wallJumps = jumps + columnsOut_;
				}
		
				if (jumps_ != 0) {
			
						playEnemiesMoveSoundWithJumps (jumps_);
			
						// Every enemy starts its own jump animation. The grid transform is tweened
						// at the same time, and its duration scales with the number of jumps.
						for (int j=0; j<enemyGrid_.Count; j++) {
				
								if (columnType (j) == EnemyGridColumnType.Enemy) {
										foreach (Enemy enemy in enemyGrid_[j]) {
												if (enemy != null) {
														StartCoroutine (enemy.moveWithJumps (jumps_));
												}
										}
								}
						}
			
						if (wallJumps != 0) {
								// Creates the wall from the pool on first use and attaches it
								// under the grid's parent, so it does not move with the grid
								// transform.
								if (finalWall_ == null) {
										GameObject final_wall_prefab = CacheManager.GetThis().GetFromCache ("FinalWall", "objects");
										final_wall_prefab.transform.parent = transform.parent;
										finalWall_ = final_wall_prefab.GetComponent<FinalWall> ();
								}
								finalWall_.StartCoroutine (finalWall_.moveWithJumps (wallJumps, hiddenEnemyColumns));
						}
			
						Vector3 final_pos = transform.position + Vector3.left * (Config.kGridWidth * jumps_);
						yield return StartCoroutine(MoveTo.Run(transform, Mathf.Abs(jumps_) * Enemy.kEnemyWalkFrameInterval * 12.0f, final_pos, MoveTo.Movement.Lineal));
						
						// After the tween, each child is moved on by the same offset and the grid
						// moves back by it. The grid transform ends where it started, and its
						// children keep a net shift of one move's distance.
						foreach (Transform column in transform) {
							column.position += Vector3.left * (Config.kGridWidth * jumps_);
						}
						transform.position -= Vector3.left * (Config.kGridWidth * jumps_);

						moveAllEnemiesDidFinish();						
				} else {
						moveAllEnemiesDidFinish ();
				}
		}
	
		/// <summary>
		/// For negative jumps, drops that many head columns; each removal flips the parity flag and
		/// renumbers the enemies. columnsOut_ moves the stage column counter back. For example,
		/// from 10 with 3 out it becomes 7, so the next insert reads "Col08" again.
		/// </summary>
		private void moveAllEnemiesDidFinish ()
		{
				if (jumps_ < 0) {
						for (int j=0; j< Mathf.Abs(jumps_); j++) {
								removeHeadColumn ();
						}
				}
				if (columnsOut_ > 0) {
						lastPlistColumnCreated -= columnsOut_;
						columnsOut_ = 0;
				}
				if (moveAllEnemiesEndTarget_ != null) {
						moveAllEnemiesEndTarget_.SendMessage (moveAllEnemiesEndSelector_);
				}
				moveAllEnemiesEndTarget_ = null;
				moveAllEnemiesEndSelector_ = null;
		}
		
		/// <summary>
		/// One jump sound per column step, each started 0.48 s after the previous one.
		/// </summary>
		private void playEnemiesMoveSoundWithJumps (int jumps)
		{
				for (int j=0; j< Mathf.Abs(jumps); j++) {
						StartCoroutine (PlayEnemiesMoveSound (j));
				}
		}
	
		private IEnumerator PlayEnemiesMoveSound (int j)
		{
				float moveColumnDuration = 0.48f;
				yield return StartCoroutine (Utils.GetThis().WaitForSeconds (moveColumnDuration * j));
				playEnemiesMoveSound ();
		}
	
		private void playEnemiesMoveSound ()
		{
				AudioManager.PlaySound(SFX_enemy_jump);
		}
	
		public void DoAllEnemiesScream ()
		{
				AudioManager.PlaySound(SFX_enemy_growl);
				for (int j=0; j<enemyGrid_.Count; j++) {
						if (columnType (j) == EnemyGridColumnType.Enemy) {
								foreach (Enemy enemy in enemyGrid_[j]) {
										if (enemy != null) {
												enemy.doScreamAnimation ();
										}
								}
						}
				}
		}
	
		/// <summary>
		/// Walks from the far end toward the head. Each column with enemies adds 0.2 s to the delay
		/// before its enemies stop screaming, so the far columns stop first.
		/// </summary>
		public void StopAllEnemiesScream ()
		{
				int enemyColumnCount = 0;
				for (int j= enemyGrid_.Count; j>=0; j--) {
						if (columnType (j) == EnemyGridColumnType.Enemy) {
								enemyColumnCount++;
								foreach (Enemy enemy in enemyGrid_[j]) {
										if (enemy != null) {
												StartCoroutine (enemy.stopScreamAnimation (enemyColumnCount * 0.2f));
										}
								}
						}
				}
		}
	
		/// <summary>
		/// Range(0,100) gives 0 to 99, so values 0 to 9 pass: a 10% chance. A pick that lands on a
		/// wall, an empty column or an empty cell does nothing.
		/// </summary>
		private void doRandomAnimationProbability ()
		{
				if (enemyCount_ <= 0) {
						return;
				}
				if (UnityEngine.Random.Range (0, 100) < kGridEnemyRandomAnimationProb) {
						int column = UnityEngine.Random.Range (0, enemyGrid_.Count);
						if (columnType (column) == EnemyGridColumnType.Enemy) {
								int row = UnityEngine.Random.Range (0, enemyGrid_ [column].Count);
								if (!IsVoidEnemyAtColumn (column, row)) {
										enemyGrid_ [column] [row].doRandomAnimation ();
								}
						}
				}
		}
	
		/// <summary>
		/// Marks the hit and shows the hit effect at the struck cell. It then places the spell's
		/// enemy in the empty neighbour, at the same or a higher column, whose centre is nearest
		/// the spell's previous position. If there is none, it uses the next column at the same
		/// row. The enemy flies in from the spell's position.
		/// </summary>
		public void InsertEnemyForCollidedSpell (SpellFired spell, int column, int row)
		{
				Vector2 position = new Vector2 (spell.transform.position.x, spell.transform.position.y);
				isSpellRebounded_ = spell.rebounded;

				if (enemyAtColumn (column, row) != null) {
						enemyAtColumn (column, row).hit ();
				}
				Vector2 enemyHitPosition = PositionForColumn (column, row);
				EnemyHit.Init (new Vector3 (enemyHitPosition.x, enemyHitPosition.y, zGridEnemyHit));

				float distance = 0.0f;
				GridPoint nearPositionGridPoint = null;
		
				Vector2 previousPos = new Vector2 (spell.lastPosition.x, spell.lastPosition.y);
		
				List<GridPoint> neighbors = neighbourGridPointsAtColumn (column, row);
				foreach (GridPoint it in neighbors) {
						if (it.column >= column && IsVoidEnemyAtColumn (it.column, it.row)) {
								float newDistance = Vector2.Distance (PositionForColumn (it.column, it.row), previousPos);
								if (nearPositionGridPoint == null || distance > newDistance) {
										nearPositionGridPoint = it;
										distance = newDistance;
								}
						}
				}
				if (nearPositionGridPoint == null) {
						nearPositionGridPoint = new GridPoint (column + 1, row);
				}
		
				Enemy enemy = enemyWithInitialPosition (position, PositionForColumn (nearPositionGridPoint.column, nearPositionGridPoint.row), spell.spellColor);
				addSpellEnemy (enemy, nearPositionGridPoint.column, nearPositionGridPoint.row);
		}
	
		public bool enemiesAvailableForWarlock (Warlock.Type type)
		{
				foreach (Enemy enemy in AllEnemies()) {
						if (!enemy.ImmuneToWarlockType (type)) {
								return true;
						}
				}
				return false;
		}
	
		/// <summary>
		/// Shows the message only when the destroyed total reaches the minimum that ComboMessage
		/// reports.
		/// </summary>
		private void checkComboMessage ()
		{
				if (enemiesDestroyedCount_ >= ComboMessage.GetThis().MinimunNumberOfEnemiesForMessage()) {
						ComboMessage.GetThis ().Init (enemiesDestroyedCount_);
				}
		}
	
		/// <summary>
		/// Scales each weight so that all of them add up to 1.
		/// </summary>
		private void normalizeMetaColumnDictionary (Hashtable metaColumnDictionary)
		{
				float kTotal = 0;
				foreach (KeyValuePair<string,float> entry in metaColumnDictionary) {
						kTotal += entry.Value;
				}
		
				foreach (KeyValuePair<string,float> entry in metaColumnDictionary) {
						metaColumnDictionary [entry.Key] = entry.Value / kTotal;
				}
		}
	
		/// <summary>
		/// Picks a key by subtracting each normalised weight from a random value until it reaches
		/// zero or below. It returns null if the weights are used up first.
		/// </summary>
		private string rollColumnWithMetaColumnDictionary (Hashtable metaColumnDictionary)
		{
				
				normalizeMetaColumnDictionary (metaColumnDictionary);
		
				float kRandom = UnityEngine.Random.Range (0f, Config.GetThis().RANDOM_MAX);
		
				foreach (KeyValuePair<string,float> entry in metaColumnDictionary) {
						kRandom -= entry.Value;
						if (kRandom <= 0.0f) {
								return entry.Key;
						}
				}
				return null;
		}
		
		private ArrayList randomEnemiesForColumn (int column, string metaColumnType)
		{
		
				ArrayList columnArray = new ArrayList ();

				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");
				columnArray.Add ("red");                   
		
				return columnArray;
		}
	
		public void shakeScreen ()
		{
				StartCoroutine (GameLayer.GetThis ().ShakeScreen ());
		}
	
		/// <summary>
		/// Destroys every enemy from the first enemy column to the end, last column first. The
		/// delay step is 0.5 s divided by the column count: with columns 0 to 4 the step is 0.1 s,
		/// column 4 starts at once and column 0 after 0.4 s. Each end is counted so that GameLayer
		/// hears once all of them have finished.
		/// </summary>
		public void DestroyAllEnemiesByChewingGum ()
		{
				enemiesForChewingDestruction_ = 0;
				int first = firstEnemyColumn ();
				int last = enemyGrid_.Count - 1;
				float delay = 0.5f / (last + 1 - first);
				for (int i = first; i <= last; i++) {
						if (EnemiesAtColumn (i) != null) {
								foreach (Enemy it in EnemiesAtColumn(i)) {
										if (it != null) {
												enemiesForChewingDestruction_++;
												StartCoroutine (it.ChewingGumDestructionWithDelay ((last - i) * delay, gameObject, "ChewingGumDestructionDidEnd"));
										}
								}
						}
				}
		}
	
		private void ChewingGumDestructionDidEnd ()
		{
				enemiesForChewingDestruction_--;
				if (enemiesForChewingDestruction_ <= 0) {
						GameLayer.GetThis ().ChewingGumFinished ();
				}
		}
	
		/// <summary>
		/// Electrocutes the enemies in the last three columns. EnemiesAtColumn returns an empty
		/// list for negative indexes, so a grid with fewer columns just skips them.
		/// </summary>
		public void destroyEnemiesByElectricBarrier ()
		{
		
				enemiesForElectricBarrierDestruction_ = 0;
		
				for (int i = 0; i < 3; i++) {
						if (EnemiesAtColumn (enemyGrid_.Count - i - 1) != null) {
								foreach (Enemy it in EnemiesAtColumn(enemyGrid_.Count - i - 1)) {
										if (it != null) {
												enemiesForElectricBarrierDestruction_++;
												it.electrocuteDestructionWithEndTarget (gameObject, "electricBarrierDestroyedDidEnd");
										}
								}
						}
				}
				AudioManager.PlaySound(SFX_enemy_shock);
		}
	
		/// <summary>
		/// After the last electrocution, empty trailing columns are trimmed before GameLayer is
		/// told.
		/// </summary>
		private void electricBarrierDestroyedDidEnd ()
		{
				enemiesForElectricBarrierDestruction_--;
				if (enemiesForElectricBarrierDestruction_ <= 0) {
						removeLastVoidColumns ();
						GameLayer.GetThis ().electricBarrierDestructionDidFinish ();
				}
		}

		/// <summary>
		/// Snapshot for undo: one entry per column, head first. A wall column is null; otherwise
		/// the entry has one colour string per cell, with an empty string for an empty cell.
		/// SetEnemiesWithArray reads this format back.
		/// </summary>
		public ArrayList EnemyGridAsColorArray ()
		{
				ArrayList enemyGridAsArray = new ArrayList ();
				ArrayList colorArray;

				foreach (List<Enemy> eColumn in enemyGrid_) {
						colorArray = new ArrayList ();
						if (eColumn == WALL_COLUMN) {
								colorArray = null;
						} else {
								foreach (Enemy enemy in eColumn) {
										if (enemy == null) {
												colorArray.Add (string.Empty);
										} else {
												colorArray.Add (Config.GetThis ().StringForColor (enemy.spriteColor));
										}
								}
						}
						enemyGridAsArray.Add (colorArray);
				}
				return enemyGridAsArray;
		}
	
		/// <summary>
		/// Restores a snapshot from EnemyGridAsColorArray. It removes every current enemy, zeroes
		/// the counts and builds a new column list. Entries are inserted from last to first at the
		/// head, so the final order matches the snapshot. Any entry that is not an ArrayList,
		/// including the nulls for walls, becomes a wall column.
		/// </summary>
		public IEnumerator SetEnemiesWithArray (ArrayList array)
		{
				int first = firstEnemyColumn ();
				int last = enemyGrid_.Count - 1;
				for (int i = first; i <= last; i++) {
						if (EnemiesAtColumn (i) != null) {
								foreach (Enemy it in EnemiesAtColumn(i)) {
										if (it != null) {
												it.removeFromGrid ();
										}
								}
						}
				}
				resetColorCount ();
				enemyCount_ = 0;
				enemyGrid_ = new List<List<Enemy>> ();
		
				for (int i = array.Count - 1; i >= 0; i--) {
						if (!(array[i] is ArrayList)) {
								insertUndoWallColumn ();
						} else {
								yield return StartCoroutine (InsertUndoColumnWithArray (array [i] as ArrayList, i));
						}
				}
				updateColumnIndexes ();
		}
	
		private void insertUndoWallColumn ()
		{
				insertWallHeadColumn ();
		}
	
		/// <summary>
		/// Inserts an empty head column and fills it. index sets both the capacity choice and the
		/// screen positions of the new enemies.
		/// </summary>
		private IEnumerator InsertUndoColumnWithArray (ArrayList columnArray, int index)
		{
				insertVoidHeadColumn (index);
				yield return StartCoroutine (ReplaceHeadColumnWithArray (columnArray, index));
		}
	
		/// <summary>
		/// Kind of a column index, as columnType reports it: empty, holding enemies, the shared
		/// wall, or outside the grid.
		/// </summary>
		public enum EnemyGridColumnType
		{
				Void,
				Enemy,
				Wall,
				OutOfBounds
		};
}
