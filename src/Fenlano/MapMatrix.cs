/*
 * Keeps the map layout as a grid of integers stored in a JSON settings file. The constructor loads
 * that file and falls back to a saved zero grid. Callers read cells, inspect neighbours and slide
 * values into empty cells, then call Save to persist the grid and raise OnMapUpdate.
 */
namespace Fenlano{
    using UnityEngine;
    using CaltaLia;

    public class MapMatrix:IStorable{
        public delegate void MapUpdatedEventHandler(Matrix map);
        public static event MapUpdatedEventHandler OnMapUpdate;
        const string filename="MapLayout";
        [SerializeField]Matrix mapData;
        public int rows=22;
        public int columns=30;

        public MapMatrix(){
            // Any exception from Load, not only a missing file, leads here. A new rows by columns
            // zero grid is then saved at once, which also raises OnMapUpdate.
            try{
                Load();
            }catch{
                Debug.Log("MapLayout file not found. Empty (all zeros) map layout file created.");
                mapData=new Matrix(rows,columns);
                Save();
            }
        }
        static void FireMapUpdatedEvent(Matrix map) {
                if (OnMapUpdate != null)
                    OnMapUpdate(map);
        }

        public Matrix GetMap(){
            return mapData;
        }

        /// <summary>
        /// Takes column first and row second, and swaps them because Matrix indexes by row first.
        /// </summary>
        public int Item(int column,int row){
            return mapData.GetItemAt(row,column);
        }

        public void SetItem(int column,int row,int item){
            mapData.SetItemAt(row,column,item);
        }

        /// <summary>
        /// Returns -1 when the cell lies on the grid's edge in that direction, otherwise the
        /// neighbour's value.
        /// </summary>
        public int NextItemUp(int column,int row){
            if(row==0){
                return -1;
            }
            return Item(column,row-1);
        }
        public int NextItemDown(int column,int row){
            if(row==rows-1){
                return -1;
            }
            return Item(column,row+1);
        }
        public int NextItemLeft(int column,int row){
            if(column==0){
                return -1;
            }
            return Item(column-1,row);
        }
        public int NextItemRight(int column,int row){
            if(column==columns-1){
                return -1;
            }
            return Item(column+1,row);
        }

        /// <summary>
        /// Copies the cell's value into the neighbour and clears the cell only when the neighbour
        /// holds 0, so the -1 edge result blocks the move. Nothing is saved here.
        /// </summary>
        public void MoveUp(int column,int row){
            if(NextItemUp(column,row)==0){
                SetItem(column,row-1,Item(column,row));
                SetItem(column,row,0);
            }
        }

        public void MoveDown(int column,int row){
            if(NextItemDown(column,row)==0){
                SetItem(column,row+1,Item(column,row));
                SetItem(column,row,0);
            }
        }

        public void MoveLeft(int column,int row){
            if(NextItemLeft(column,row)==0){
                SetItem(column-1,row,Item(column,row));
                SetItem(column,row,0);
            }
        }

        public void MoveRight(int column,int row){
            if(NextItemRight(column,row)==0){
                SetItem(column+1,row,Item(column,row));
                SetItem(column,row,0);
            }
        }

        /// <summary>
        /// JsonUtility writes rows, columns and mapData, so Load restores the dimensions together
        /// with the cells, overwriting this object's fields in place.
        /// </summary>
        public void Save() {
            string json = JsonUtility.ToJson(this, false);
            JsonSettingsManager.Save(json, filename);
            FireMapUpdatedEvent(GetMap());
        }

        public void Load() {
            string json = JsonSettingsManager.Load(filename);
            JsonUtility.FromJsonOverwrite(json, this);  // load map from json
        }
    }
}
