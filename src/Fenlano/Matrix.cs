/*
 * Stores a rows by columns grid of integers in one flat row-major array, addressed by row and then
 * column.
 */
namespace Fenlano{
    using UnityEngine;

    [System.Serializable]
    public class Matrix{
        public int rows;
        public int columns;
        [SerializeField]int[]array;
        
        /// <summary>
        /// Sets every one of the rows times columns cells to 0.
        /// </summary>
        public Matrix(int rows,int columns){
            this.rows=rows;
            this.columns=columns;
            array=new int[columns*rows];
            for(int i=0;i<rows;i++){
                for(int j=0;j<columns;j++){
                    array[GetUnidimensionalIndex(i,j)]=0;
                }
            }
        }

        public Matrix(int rows,int columns,int[]array){
            this.rows=rows;
            this.columns=columns;
            // Clones the passed array, so the new Matrix shares no storage with the caller.
            this.array=(int[])array.Clone();
        }

        //Column=x=Horizontal pos (first number)
        //Row=y=Vertical pos (second number)

        public int GetItemAt(int i,int j){
            return array[GetUnidimensionalIndex(i,j)];
        }

        public void SetItemAt(int i,int j,int value){
            array[GetUnidimensionalIndex(i,j)]=value;
        }

        /// <summary>
        /// Row-major index: with 30 columns, row 2 and column 5 map to 2*30+5=65.
        /// </summary>
        int GetUnidimensionalIndex(int row,int column){
            return row*columns+column;
        }

        public Matrix Clone(){
            return new Matrix(rows,columns,array);
        }

        /// <summary>
        /// Returns true only when both dimensions match and every cell holds the same value.
        /// </summary>
        public bool Equals(Matrix m){
            if(columns!=m.columns || rows!=m.rows){
                return false;
            }
            for(int i=0;i<rows;i++){
                for(int j=0;j<columns;j++){
                    if(GetItemAt(i,j)!=m.GetItemAt(i,j)){
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
