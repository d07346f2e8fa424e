using System;
using SydaTia.Communication;

namespace ElnoRex
{
#if DUPLICATE_DECLARATION
  public delegate void TransceiveEventHandler(object sender, TransceiveEventArgs e);

#endif
  public class TransceiveEventArgs : EventArgs
  {
    private string m_strMessage;

    public TransceiveEventArgs()
    {
      this.m_strMessage = string.Empty;
    }

    public TransceiveEventArgs(string strMessage)
    {
      this.m_strMessage = strMessage;
    }

    public string Message
    {
      get
      {
        return this.m_strMessage;
      }
      set
      {
        this.m_strMessage = value;
      }
    }
  }

  public class ObberaProtokoll
  {
    private ITransactor transactor;

    private const int m_iMaxBlockSize = 120;

    private int m_iCanID;

    private bool m_bUseBlocks;

    private bool m_bUseObbera360Blocks;

    private byte m_byID;

    private bool m_bBluetooth;

    private bool m_bCheckHeader;

    public ITransactor Transactor
    {
      get
      {
        return this.transactor;
      }
      set
      {
        this.transactor = value;
      }
    }

    public event ProgressEventHandler Progress;

    public event TransceiveEventHandler Transceived;

    public ObberaProtokoll()
    {
      this.m_iCanID = 1;
      this.transactor = null;
      this.m_bUseBlocks = true;
      this.m_bUseObbera360Blocks = false;
      this.m_byID = 18;
      this.m_bBluetooth = false;
      this.m_bCheckHeader = false;
    }

    public bool CheckHeader
    {
      get
      {
        return this.m_bCheckHeader;
      }
      set
      {
        this.m_bCheckHeader = value;
      }
    }

    public bool UseBlocks
    {
      get
      {
        return this.m_bUseBlocks;
      }
      set
      {
        this.m_bUseBlocks = value;
      }
    }

    public bool UseObbera360Blocks
    {
      get
      {
        return this.m_bUseObbera360Blocks;
      }
      set
      {
        this.m_bUseObbera360Blocks = value;
      }
    }

    public byte ID
    {
      get
      {
        return this.m_byID;
      }
      set
      {
        this.m_byID = value;
      }
    }

    public int CanID
    {
      get
      {
        return this.m_iCanID;
      }
      set
      {
        if (value > 0 && value < 256)
        {
          this.m_iCanID = value;
        }
      }
    }

    public bool Bluetooth
    {
      get
      {
        return this.m_bBluetooth;
      }
      set
      {
        this.m_bBluetooth = value;
      }
    }

    public byte[] SendCommand(byte[] bytesToSend, int cbData)
    {
      byte[] array = new byte[cbData + 8];
      array[0] = this.m_byID;
      array[1] = 0;
      array[2] = 0;
      array[3] = 0;
      array[4] = 1;
      array[5] = (byte)cbData;
      for (int i = 0; i < cbData; i++)
      {
        array[i + 6] = bytesToSend[i];
      }
      ushort crc = this.GetCRC(array, 6 + cbData);
      array[cbData + 6] = (byte)(crc & 255);
      array[cbData + 7] = (byte)(crc >> 8);
      return array;
    }

    public byte[] TransceiveData(byte[] bytesToSend, int cbData)
    {
      DateTime now = DateTime.Now;
      byte b = (byte)((int)this.m_byID >> 4 | (int)this.m_byID << 4);
      if (this.Transceived != null)
      {
        string text = "SEND ";
        for (int i = 0; i < cbData; i++)
        {
          text = text + bytesToSend[i].ToString("X02") + " ";
        }
        this.Transceived(this, new TransceiveEventArgs(text));
      }
      if (!this.m_bUseBlocks)
      {
        try
        {
          byte[] array = this.transactor.Transact(bytesToSend);
          if (this.Transceived != null)
          {
            if (array == null)
            {
              this.Transceived(this, new TransceiveEventArgs("RECV null"));
            }
            else
            {
              string text2 = "RECV ";
              for (int j = 0; j < array.Length; j++)
              {
                text2 = text2 + array[j].ToString("X02") + " ";
              }
              this.Transceived(this, new TransceiveEventArgs(text2));
            }
          }
          return array;
        }
        catch (Exception ex)
        {
          if (this.Transceived != null)
          {
            this.Transceived(this, new TransceiveEventArgs(ex.Message));
          }
        }
        return null;
      }
	  byte[] array3;
	  bool bRepeat;
	  do
	  {
		  bRepeat = false;
		  byte[] array2 = null;
		  array3 = null;
		  int num = 0;
		  int num2 = -2147483648;
		  int num3;
		  if (this.m_bUseObbera360Blocks && cbData < 20)
		  {
			  num3 = 1;
			  byte[] array4 = new byte[cbData + 2];
			  array4[0] = this.m_byID;
			  array4[1] = (byte)(192 + cbData);
			  for (int k = 0; k < cbData; k++)
			  {
				  array4[k + 2] = bytesToSend[k];
			  }
			  try
			  {
				  array2 = this.transactor.Transact(array4);
			  }
			  catch (Exception ex2)
			  {
				  if (this.Transceived != null)
				  {
					  this.Transceived(this, new TransceiveEventArgs(ex2.Message));
				  }
				  return null;
			  }
		  }
		  else
		  {
			  num3 = (cbData + 120 - 1) / 120;
			  for (int i = 0; i < num3; i++)
			  {
				  int num4 = cbData - i * 120;
				  if (num4 > 120)
				  {
					  num4 = 120;
				  }
				  byte[] array5 = new byte[num4 + 8];
				  array5[0] = this.m_byID;
				  array5[1] = (byte)(i >> 8 & 255);
				  array5[2] = (byte)(i & 255);
				  array5[3] = (byte)(num3 >> 8 & 255);
				  array5[4] = (byte)(num3 & 255);
				  array5[5] = (byte)num4;
				  for (int j = 0; j < num4; j++)
				  {
					  array5[j + 6] = bytesToSend[i * 120 + j];
				  }
				  ushort crc = this.GetCRC(array5, 6 + num4);
				  array5[num4 + 6] = (byte)(crc & 255);
				  array5[num4 + 7] = (byte)(crc >> 8);
				  try
				  {
					  array2 = this.transactor.Transact(array5);
				  }
				  catch (Exception ex3)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs(ex3.Message));
					  }
					  return null;
				  }
				  if (array2 == null)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs("RECV null (no data received)"));
					  }
					  return null;
				  }
				  if (i != num3 - 1)
				  {
					  if (array2.Length != 3)
					  {
						  if (this.Transceived != null)
						  {
							  this.Transceived(this, new TransceiveEventArgs("RECV block information length not equal 3"));
						  }
						  return null;
					  }
					  if (array2[0] != b)
					  {
						  if (this.Transceived != null)
						  {
							  this.Transceived(this, new TransceiveEventArgs("RECV block information byte 0 is wrong"));
						  }
						  return null;
					  }
					  if (array2[1] != 128)
					  {
						  if (this.Transceived != null)
						  {
							  this.Transceived(this, new TransceiveEventArgs("RECV block information byte 1 is wrong"));
						  }
						  return null;
					  }
					  if (array2[2] == 255)
					  {
						  num++;
						  if (num > 3)
						  {
							  if (this.Transceived != null)
							  {
								  this.Transceived(this, new TransceiveEventArgs("RECV repeat counter 3"));
							  }
							  return null;
						  }
						  i--;
					  }
				  }
			  }
		  }
		  while (true)
		  {
			  if (array2 == null)
			  {
				  if (this.Transceived != null)
				  {
					  this.Transceived(this, new TransceiveEventArgs("RECV null (2)"));
				  }
				  return null;
			  }
			  if (array2.Length == 3)
			  {
				  if (array2[0] == b && array2[1] == 128 && array2[2] == 255 && num3 == 1)
				  {
					  bRepeat = true;
					  break;
				  }
				  if (this.Transceived != null)
				  {
					  this.Transceived(this, new TransceiveEventArgs("RECV null (3)"));
				  }
				  return null;
			  }
			  else
			  {
				  if (array2.Length > 3 && array2[1] > 192)
				  {
					  array2[0] = array2[2];
					  return array2;
				  }
				  if (array2.Length < 8)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs("RECV length thess than 8 bytes"));
					  }
					  return null;
				  }
				  if (this.m_bCheckHeader && !this.m_bBluetooth && array2[0] != b)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs("RECV invalid first byte " + array2[0].ToString()));
					  }
					  return null;
				  }
				  int num5 = (int)((int)array2[1] << 8) + (int)array2[2];
				  int num6 = (int)((int)array2[3] << 8) + (int)array2[4];
				  int num7 = (int)array2[5];
				  if (num7 + 8 != array2.Length)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs("RECV wrong length information in header"));
					  }
					  return null;
				  }
				  if (num5 >= num6)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs("RECV block error"));
					  }
					  return null;
				  }
				  if (this.GetCRC(array2, array2.Length) != 0)
				  {
					  if (this.Transceived != null)
					  {
						  string text5 = "RCRC ";
						  for (int j = 0; j < array2.Length; j++)
						  {
							  text5 = text5 + array2[j].ToString("X02") + " ";
						  }
						  this.Transceived(this, new TransceiveEventArgs(text5));
						  this.Transceived(this, new TransceiveEventArgs("RECV invalid CRC"));
					  }
					  return null;
				  }
				  if (array3 != null)
				  {
					  int num8 = array3.Length;
					  byte[] array6 = new byte[num8 + num7];
					  for (int j = 0; j < num8; j++)
					  {
						  array6[j] = array3[j];
					  }
					  for (int l = 0; l < num7; l++)
					  {
						  array6[num8 + l] = array2[l + 6];
					  }
					  array3 = array6;
				  }
				  else
				  {
					  array3 = new byte[num7];
					  for (int j = 0; j < num7; j++)
					  {
						  array3[j] = array2[j + 6];
					  }
				  }
				  if (this.Progress != null)
				  {
					  int num9 = 100 * (num5 + 1) / num6;
					  if (num6 < 3)
					  {
						  num9 = 0;
					  }
					  if (num9 != num2)
					  {
						  num2 = num9;
						  this.Progress(this, new ProgressEventArgs(num9));
					  }
				  }
				  if (num6 - 1 == num5)
				  {
					  break;
				  }
				  byte[] bytesToSend2 = new byte[]
				  {
					  this.m_byID,
					  128,
					  15
				  };
				  try
				  {
					  array2 = this.transactor.Transact(bytesToSend2);
					  continue;
				  }
				  catch (Exception ex4)
				  {
					  if (this.Transceived != null)
					  {
						  this.Transceived(this, new TransceiveEventArgs(ex4.Message));
					  }
					  return null;
				  }
			  }
		  }
	  }
	  while (bRepeat);
	  if (this.Transceived != null)
	  {
		  if (array3 == null)
		  {
			  this.Transceived(this, new TransceiveEventArgs("RECV null"));
		  }
		  else
		  {
			  string text6 = "RECV ";
			  int num10 = array3.Length;
			  if (num10 > 500)
			  {
				  num10 = 500;
			  }
			  for (int j = 0; j < num10; j++)
			  {
				  text6 = text6 + array3[j].ToString("X02") + " ";
			  }
			  this.Transceived(this, new TransceiveEventArgs(text6));
			  TimeSpan ts = DateTime.Now - now;
			  this.Transceived(this, new TransceiveEventArgs("TIME " + ts.Milliseconds.ToString("F0") + " msec"));
		  }
	  }
	  if (this.Progress != null)
	  {
		  this.Progress(this, new ProgressEventArgs(0));
	  }
	  return array3;
    }

    private ushort GetCRC(byte[] bfData, int cbData)
    {
      ushort num = 65535;
      for (int i = 0; i < cbData; i++)
      {
        byte b = bfData[i];
        ushort num2;
        for (int j = 0; j < 8; j++)
        {
          ushort num3 = (ushort)(num >> 15);
          num3 = (ushort)(num3 ^ (ushort)b);
          num3 = (ushort)(num3 & 1);
          num2 = num3;
          num2 ^= (ushort)(num3 << 12);
          num2 ^= (ushort)(num3 << 5);
          num = (ushort)(num << 1);
          num = (ushort)(num ^ num2);
          b = (byte)(b >> 1);
        }
      }
      ushort num4 = 0;
      for (int i = 0; i < 16; i++)
      {
        num4 |= (ushort)((num & 32768) >> 15 - i);
        num = (ushort)(num << 1);
      }
      return num4;
    }

    public byte[] MakeCANSetCommandULONG(int iCommand, ulong ulParam)
    {
      if (this.m_bBluetooth)
      {
        byte[] array = new byte[16];
        array[0] = 127;
        array[1] = 33;
        array[2] = 127;
        array[3] = 33;
        array[4] = 4;
        array[5] = (byte)this.m_iCanID;
        array[6] = 1;
        array[7] = (byte)(iCommand & 255);
        array[8] = (byte)(iCommand >> 8 & 255);
        array[9] = 0;
        array[10] = (byte)(ulParam & (ulong)255L);
        array[11] = (byte)(ulParam >> 8 & (ulong)255L);
        array[12] = (byte)(ulParam >> 16 & (ulong)255L);
        array[13] = (byte)(ulParam >> 24);
        array[14] = 13;
        array[15] = 10;
        return array;
      }
      byte[] array2 = new byte[15];
      array2[0] = 2;
      array2[1] = (byte)this.m_iCanID;
      array2[2] = 0;
      array2[3] = (byte)(iCommand & 255);
      array2[4] = (byte)(iCommand >> 8 & 255);
      array2[5] = 0;
      array2[6] = 0;
      array2[7] = 4;
      array2[8] = 0;
      array2[9] = 0;
      array2[10] = 0;
      array2[11] = (byte)(ulParam & (ulong)255L);
      array2[12] = (byte)(ulParam >> 8 & (ulong)255L);
      array2[13] = (byte)(ulParam >> 16 & (ulong)255L);
      array2[14] = (byte)(ulParam >> 24);
      return array2;
    }

    public byte[] MakeCANSetCommandBuffer(int iCommand, byte[] buffer, int iSubIndex)
    {
      if (this.m_bBluetooth)
      {
        int num = buffer.Length;
        byte[] array = new byte[12 + num];
        array[0] = 127;
        array[1] = 33;
        array[2] = 127;
        array[3] = 33;
        array[4] = (byte)(num & 255);
        array[5] = (byte)this.m_iCanID;
        array[6] = 1;
        array[7] = (byte)(iCommand & 255);
        array[8] = (byte)(iCommand >> 8 & 255);
        array[9] = (byte)(iSubIndex & 255);
        for (int i = 0; i < num; i++)
        {
          array[10 + i] = buffer[i];
        }
        array[10 + num] = 13;
        array[11 + num] = 10;
        return array;
      }
      int num2 = buffer.Length;
      byte[] array2 = new byte[11 + num2];
      array2[0] = 2;
      array2[1] = (byte)this.m_iCanID;
      array2[2] = 0;
      array2[3] = (byte)(iCommand & 255);
      array2[4] = (byte)(iCommand >> 8 & 255);
      array2[5] = (byte)(iSubIndex & 255);
      array2[6] = (byte)(iSubIndex >> 8 & 255);
      array2[7] = (byte)(num2 & 255);
      array2[8] = (byte)(num2 >> 8 & 255);
      array2[9] = (byte)(num2 >> 16 & 255);
      array2[10] = (byte)(num2 >> 24 & 255);
      for (int i = 0; i < num2; i++)
      {
        array2[11 + i] = buffer[i];
      }
      return array2;
    }

    public byte[] MakeCANSetCommandBuffer(int iCommand, byte[] buffer)
    {
      return this.MakeCANSetCommandBuffer(iCommand, buffer, 0);
    }

    public bool SimpleCANPut(int iCommand, byte[] byBuffer)
    {
      byte[] array = this.MakeCANSetCommandBuffer(iCommand, byBuffer, 0);
      byte[] receiveBuffer = this.TransceiveData(array, array.Length);
      return this.CheckTSERINFO(receiveBuffer);
    }

    public bool SimpleCANPut(int iCommand, int iSubIndex, byte[] byBuffer)
    {
      byte[] array = this.MakeCANSetCommandBuffer(iCommand, byBuffer, iSubIndex);
      byte[] receiveBuffer = this.TransceiveData(array, array.Length);
      return this.CheckTSERINFO(receiveBuffer);
    }

    public byte[] SimpleCANGet(int iCommand, int iLength)
    {
      byte[] array = this.MakeCANGetCommand(iCommand, iLength);
      byte[] receiveBuffer = this.TransceiveData(array, array.Length);
      byte[] array2 = this.ExtractCANData(receiveBuffer);
      if (array2 == null)
      {
        return null;
      }
      if (!this.m_bBluetooth && array2.Length != iLength)
      {
        return null;
      }
      return array2;
    }

    public byte[] SimpleCANGet(int iCommand, int iLength, int iSubIndex)
    {
      byte[] array = this.MakeCANGetCommand(iCommand, iLength, iSubIndex);
      byte[] array2 = this.TransceiveData(array, array.Length);
      byte[] array3 = this.ExtractCANData(array2);
      if (array3 == null)
      {
        return null;
      }
      if (!this.m_bBluetooth && array3.Length != iLength)
      {
        return null;
      }
      return array3;
    }

    public byte[] MakeCANGetCommand(int iCommand, int iBufferSize, int iSubIndex)
    {
      if (this.m_bBluetooth)
      {
        byte[] array = new byte[13];
        array[0] = 127;
        array[1] = 33;
        array[2] = 127;
        array[3] = 33;
        array[4] = 1;
        array[5] = (byte)this.m_iCanID;
        array[6] = 0;
        array[7] = (byte)(iCommand & 255);
        array[8] = (byte)(iCommand >> 8 & 255);
        array[9] = (byte)(iSubIndex & 255);
        array[10] = 0;
        array[11] = 13;
        array[12] = 10;
        return array;
      }
      byte[] array2 = new byte[11];
      array2[0] = 0x80|2;
      array2[1] = (byte)this.m_iCanID;
      array2[2] = 0;
      array2[3] = (byte)(iCommand & 255);
      array2[4] = (byte)(iCommand >> 8 & 255);
      array2[5] = (byte)(iSubIndex & 255);
      array2[6] = (byte)(iSubIndex >> 8 & 255);
      array2[7] = (byte)(iBufferSize & 255);
      array2[8] = (byte)(iBufferSize >> 8 & 255);
      array2[9] = (byte)(iBufferSize >> 16 & 255);
      array2[10] = (byte)(iBufferSize >> 24 & 255);
      return array2;
    }

    public byte[] MakeCANGetCommand(int iCommand, int iBufferSize)
    {
      return this.MakeCANGetCommand(iCommand, iBufferSize, 0);
    }

    public byte[] ExtractData(byte[] receiveBuffer)
    {
      if (this.m_bBluetooth)
      {
        if (receiveBuffer == null)
        {
          return null;
        }
        if (receiveBuffer.Length < 12)
        {
          return null;
        }
        byte[] array = new byte[receiveBuffer.Length - 12];
        for (int i = 0; i < array.Length; i++)
        {
          array[i] = receiveBuffer[i + 10];
        }
        return array;
      }
      else
      {
        if ((this.m_bUseBlocks && !this.CheckTSERINFO(receiveBuffer)) || receiveBuffer == null || receiveBuffer.Length < 4)
        {
          return null;
        }
        int num = receiveBuffer.Length - 4;
        byte[] array2 = new byte[num];
        for (int i = 0; i < num; i++)
        {
          array2[i] = receiveBuffer[i + 4];
        }
        return array2;
      }
    }

    public byte[] ExtractCANData(byte[] receiveBuffer)
    {
      if (this.m_bBluetooth)
      {
        if (receiveBuffer == null)
        {
          return null;
        }
        if (receiveBuffer.Length < 12)
        {
          return null;
        }
        byte[] array = new byte[receiveBuffer.Length - 12];
        for (int i = 0; i < array.Length; i++)
        {
          array[i] = receiveBuffer[i + 10];
        }
        return array;
      }
      else
      {
        if (!this.CheckTSERINFO(receiveBuffer))
        {
          return null;
        }
        int num = receiveBuffer.Length - 8;
        if (num <= 0)
        {
          return null;
        }
        byte[] array2 = new byte[num];
        for (int j = 0; j < num; j++)
        {
          array2[j] = receiveBuffer[j + 8];
        }
        return array2;
      }
    }

    public bool CheckTSERINFO(byte[] receiveBuffer)
    {
      return this.m_bBluetooth || (receiveBuffer != null && receiveBuffer.Length >= 4 && receiveBuffer[0] == 0);
    }
  }
}
