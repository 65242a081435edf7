using System;
using System.Text;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by the backend after a RowDescription to indicate that a row is being transferred.
  /// </summary>
  internal class DataRowResponseMessage : ResponseMessage {
    private const int ExtraByteInremainingLength = 6;
    private const int numBytesOfColumnCount = 2;

    private RowData row;
    private int rowlength;

    public DataRowResponseMessage(VStream vStream) : base(vStream) { }
    internal override void buildMessage(int remainingLength) {
      // The 2-byte column count is read by RowData itself, so the body buffer is made 2 bytes
      // smaller than the remaining length.
      row = new RowData(m_vStream, remainingLength - numBytesOfColumnCount);
      // The row length is floored at zero; for example, a remaining length of 4 gives 0.
      rowlength = Math.Max(0, remainingLength - ExtraByteInremainingLength);
    }

    public void FinishReadRow() {
      row.readAll();
    }

    public RowData Row {
      get { return row; }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.DataRow; }
    }

    public long RowLength {
      get { return rowlength; }
    }
  }

  /// <summary>
  /// Columns are read from the stream lazily, in order. The first 4*columnCount bytes of rowData
  /// hold big-endian start offsets, and column data is placed after those offsets.
  /// </summary>
  internal class RowData {

    private VStream m_vStream;
    private byte[] rowData;
    private int lengthOfReadBytes;
    private int rowlength;
    private int columnCount;
    private int curReadIdx;
    private bool[] isNull;

    internal RowData(VStream vStream, int rowDataLength) {
      m_vStream = vStream;
      if (rowDataLength < 0) {
        throw new System.IO.IOException("Protocol Error. Received less data than expected.");
      }
      rowData = new byte[rowDataLength];
      lengthOfReadBytes = 0;
      rowlength = 0;
      columnCount = m_vStream.ReceiveIntegerR(2);
      // Every column needs at least a 4-byte slot in the offset table, so a count that needs more
      // room than the buffer holds is rejected.
      if (columnCount < 0 || (long)columnCount * 4 > rowDataLength) {
        throw new System.IO.IOException("Protocol Error. Invalid column count in data row.");
      }
      curReadIdx = -1;
      // Seeds slot 0 with columnCount*4, the offset where data for the first column starts.
      storeNextColumnStartByteIndex(curReadIdx);
      isNull = new bool[columnCount];
    }

    public int ColumnCount {
      get { return columnCount; }
    }

    public bool IsReadDone {
      // Reading is done once the last column index has been read; with zero columns this is true
      // from the start.
      get { return curReadIdx == columnCount - 1; }
    }

    public Int32[] OIDList { get; set; }

    public Util.FormatCode[] FormatCodeList { get; set; }

    public byte this[int byteIndex] {
      get { return rowData[byteIndex]; }
    }

    public int RowLength {
      get { return rowlength; }
    }

    internal void readAll() {
      while (curReadIdx < columnCount - 1) {
        readNextColumn();
      }
    }

    internal bool isNullColumn(int cId) {
      // An offset of 0 can only mean the column's slot has not been written yet, so such a column
      // is never reported as null.
      return cId >= 0 && cId < isNull.Length && (getStartByteIndex(cId) > 0 && isNull[cId]);
    }

    private void readNextColumn() {
      //New columns always start 4 after the end of the current column.
      int cIdx = curReadIdx + 1;

      int thisColumnLength = m_vStream.ReceiveIntegerR(4);

      if (thisColumnLength < 0) {
        isNull[cIdx] = true;
      }

      lengthOfReadBytes += 4;

      if (thisColumnLength > 0) {        
        //Now, through some black magic, we need to calculate the starting byte index.
        //Step 1 is getting the start byte for this column, which is simple as that's the end
        //of the last column.
        //Step 2 is rebuilding the bye array.
        int thisColumnStartByteIndex = 0;
        for (int i = 0; i < 4; i++) {
          // Decodes the big-endian start offset that the previous column stored in this column's
          // slot.
          thisColumnStartByteIndex = rowData[cIdx * 4 + i] | thisColumnStartByteIndex << 8;
        }

        // Both the stored offset and the server-sent length are checked against the buffer before
        // the receive writes into it.
        if (thisColumnStartByteIndex < 0 || thisColumnStartByteIndex > rowData.Length ||
            thisColumnLength > rowData.Length - thisColumnStartByteIndex) {
          throw new System.IO.IOException("Protocol Error. Received more data than expected.");
        }

        //Now we store where the next column should start.
        storeNextColumnStartByteIndex(cIdx, thisColumnLength, thisColumnStartByteIndex);

        //Now read the data.
        m_vStream.Receive(rowData, thisColumnStartByteIndex, thisColumnLength);

        //And reverse it if this machine is little endian and the row format
        //is binary.
        reverseBytes(rowData, cIdx, thisColumnStartByteIndex, thisColumnLength);

        //And update the runtime variables.
        rowlength += thisColumnLength;
        lengthOfReadBytes += thisColumnLength;        
      } else {
        //This is really just for nulls. In which case we just shift the 
        //thisColumnStart four bytes over.
        if (cIdx < columnCount - 1) {
          // A NULL or empty column takes no data bytes, so the next column starts where this one
          // would have started.
          Array.Copy(rowData, (cIdx) * 4, rowData, (cIdx + 1) * 4, 4);
        }
        rowlength += 1;
      }

      curReadIdx = cIdx;
    }

    private void reverseBytes(byte[] rowData, int columnIndex, int thisColumnStartByteIndex, int columnLength) {
      // Only binary columns are reordered, and only on little-endian hosts. The OIDList and
      // FormatCodeList must be set before the first column is read.
      if (BitConverter.IsLittleEndian && FormatCodeList[columnIndex] == Util.FormatCode.BINARY) {
        switch (OIDList[columnIndex]) {
          case 8:
          case 9:
          case 16:
          case 17:
          case 18:
          case 19:
            //These need no reversal.
            break;
          case 20:
            //These are swapped in three parts when little endian.
            Array.Reverse(rowData, thisColumnStartByteIndex, 4);
            // The first 4 bytes, then 2, then 2 are reversed separately, and the rest of the
            // column is left in place.
            Array.Reverse(rowData, thisColumnStartByteIndex + 4, 2);
            Array.Reverse(rowData, thisColumnStartByteIndex + 6, 2);
            break;
          case 6:
          case 7:
          case 10:
          case 11:
          case 12:
          case 13:
          case 14:
          case 15:
          case 114:
            Array.Reverse(rowData, thisColumnStartByteIndex, columnLength);
            break;
          default:
            //We simply let the default retall the same.
            break;
        }
      }
    }

    /// <summary>
    /// Writes the end of this column as the big-endian start of the next column into that column's
    /// slot; for the last column nothing is written.
    /// </summary>
    private void storeNextColumnStartByteIndex(int thisIdx, int thisColumnLength = 0, int thisColumnStartByteIndex = 0) {
      //We don't need to store where the next column starts
      //if we're also the last column. It will never be used.
      if (thisIdx == columnCount - 1) {
        return;
      }

      //If we're the first column, then we're actually storing the
      //start index of the next column, but we need to give him one
      //column after us, so hack in teh columnCount as the 
      //start for the 0th column.
      int thisColumnEndByteIndex;
      if (thisIdx == -1) {
        thisColumnEndByteIndex = columnCount * 4;
      } else {
        thisColumnEndByteIndex = thisColumnStartByteIndex + thisColumnLength;
      }

      //Then we store the location of the thisColumnEndByteIndex
      //as the location of the start of the next column.
      int dataStore = (thisIdx + 1) * 4;
      rowData[dataStore] = (byte)(thisColumnEndByteIndex >> 24);
      rowData[dataStore + 1] = (byte)(thisColumnEndByteIndex >> 16);
      rowData[dataStore + 2] = (byte)(thisColumnEndByteIndex >> 8);
      rowData[dataStore + 3] = (byte)thisColumnEndByteIndex;
    }

    public int getStartByteIndex(int cId) {
      //The start byte index method needs to support cId == maxColumnCount.
      //Simply return the entire length of rowData, as in the last case, that's
      //byteIndex + length.
      if (cId == columnCount) {
        // When cId equals columnCount this returns the end of the buffer, so getColumnLength works
        // for the last column.
        return rowData.Length;
      }

      //Otherwise spin until we get the desired column.
      while (curReadIdx < cId) {
        readNextColumn();
      }

      int startByteIndex = 0;
      for (int i = 0; i < 4; i++) {
        startByteIndex = rowData[cId * 4 + i] | startByteIndex << 8;
      }
      return startByteIndex;
    }

    public int getColumnLength(int cId) {
      // For a NULL column the length is 0, because the next column starts at the same offset.
      return getStartByteIndex(cId + 1) - getStartByteIndex(cId);
    }

    public byte[] getColumnData(int columnStartByteIndex, int columnLength) {
      byte[] columnData = new byte[columnLength];
      Array.Copy(rowData, columnStartByteIndex, columnData, 0, columnLength);
      return columnData;
    }

    public String getString(int columnStartByteIndex, int columnLength) {
      return Encoding.UTF8.GetString(rowData, columnStartByteIndex, columnLength);
    }

    public long getInt64(int columnStartByteIndex) {
      // BitConverter reads in host order, which is why binary columns were reversed on
      // little-endian hosts when they were read.
      return BitConverter.ToInt64(rowData, columnStartByteIndex);
    }
    public double getDouble(int columnStartByteIndex) {
      return BitConverter.ToDouble(rowData, columnStartByteIndex);
    }
  }
}
