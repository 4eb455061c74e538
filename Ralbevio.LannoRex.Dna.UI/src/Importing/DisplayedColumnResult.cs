/*
 * Immutable value that pairs a column's position in a displayed row with that column's
 * ColumnResult. Because it is a struct, each copy carries both values, and a default-constructed
 * instance has index 0 and a default result.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
   /// <summary>Result of a requirement import display row.</summary>
   internal struct DisplayedColumnResult
   {
      /// <summary>Column result in cell.</summary>
      private ColumnResult mResult;

      /// <summary>Column index in row.</summary>
      private int mIndex;

      /// <summary>Initializes a new instance of the DisplayedColumnResult structure.</summary>
      /// <param name="index">Index of the column.</param>
      /// <param name="result">Result of requirement import display row.</param>
      public DisplayedColumnResult(int index, ColumnResult result)
      {
         mIndex = index;
         mResult = result;
      }

      /// <summary>Gets the column index.</summary>
      public int Index
      {
         get { return mIndex; }
      }

      /// <summary>Gets the column result.</summary>
      public ColumnResult Result
      {
         get { return mResult; }
      }
   }
}
