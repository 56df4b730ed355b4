// Stand-in for ThinkGeo MapSuite Core (ThinkGeo.MapSuite.Core): only the members that RadForm1 uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace ThinkGeo.MapSuite.Core
{
  public enum ReturningColumnsType { AllColumns }

  public class PointShape
  {
    public PointShape(double x, double y)
    {
      X = x;
      Y = y;
    }

    public double X { get; }
    public double Y { get; }
  }

  // The coordinates of a geometry of any OGC type.
  public class BaseShape
  {
    public List<PointShape> Points { get; } = new List<PointShape>();

    public PointShape GetCenterPoint()
    {
      return new PointShape((Points.Min(p => p.X) + Points.Max(p => p.X)) / 2, (Points.Min(p => p.Y) + Points.Max(p => p.Y)) / 2);
    }
  }

  public class Feature
  {
    readonly byte[] wellKnownBinary;

    public Feature(byte[] wellKnownBinary, Dictionary<string, string> columnValues)
    {
      this.wellKnownBinary = wellKnownBinary;
      ColumnValues = columnValues;
    }

    public Dictionary<string, string> ColumnValues { get; }

    public BaseShape GetShape()
    {
      var shape = new BaseShape();
      ReadGeometry(new BinaryReader(new MemoryStream(wellKnownBinary)), shape.Points);
      return shape;
    }

    static void ReadGeometry(BinaryReader reader, List<PointShape> points)
    {
      bool bigEndian = reader.ReadByte() == 0;
      Func<int, byte[]> read = size =>
      {
        byte[] bytes = reader.ReadBytes(size);
        if (bigEndian)
        {
          Array.Reverse(bytes);
        }

        return bytes;
      };
      Func<uint> readCount = () => BitConverter.ToUInt32(read(4), 0);
      Action readPoint = () => points.Add(new PointShape(BitConverter.ToDouble(read(8), 0), BitConverter.ToDouble(read(8), 0)));
      Action readPoints = () =>
      {
        for (uint i = readCount(); i > 0; i--)
        {
          readPoint();
        }
      };

      uint type = readCount();
      if (type == 1)
      {
        readPoint();
      }
      else if (type == 2)
      {
        readPoints();
      }
      else if (type == 3)
      {
        for (uint ring = readCount(); ring > 0; ring--)
        {
          readPoints();
        }
      }
      else
      {
        for (uint part = readCount(); part > 0; part--)
        {
          ReadGeometry(reader, points);
        }
      }
    }
  }

  public class MsSql2008FeatureSource
  {
    readonly string connectionString;
    readonly string tableName;

    public MsSql2008FeatureSource(string connectionString, string tableName, string featureIdColumn)
    {
      // featureIdColumn is dropped, so features carry no id from that column as they do in
      // MapSuite.
      this.connectionString = connectionString;
      this.tableName = tableName;
    }

    /// <summary>
    /// Does nothing, and GetAllFeatures opens its own connection, so no Open is needed; MapSuite
    /// throws when a feature source that is not open is queried.
    /// </summary>
    public void Open()
    {
    }

    public void Close()
    {
    }

    // Reads every row: the shape column arrives as WKB, every other column as text.
    public Collection<Feature> GetAllFeatures(ReturningColumnsType returningColumnsType)
    {
      var features = new Collection<Feature>();
      using (var connection = new SqlConnection(connectionString))
      {
        connection.Open();
        using (SqlDataReader reader = new SqlCommand("select * from [" + tableName.Replace("]", "]]") + "]", connection).ExecuteReader())
        {
          while (reader.Read())
          {
            byte[] shape = null;
            var columnValues = new Dictionary<string, string>();
            for (int i = 0; i < reader.FieldCount; i++)
            {
              if (reader.GetValue(i) is byte[])
              {
                shape = (byte[])reader.GetValue(i);
              }
              else
              {
                columnValues[reader.GetName(i)] = Convert.ToString(reader.GetValue(i));
              }
            }

            features.Add(new Feature(shape, columnValues));
          }
        }
      }

      return features;
    }
  }

  public static class ManagedProj4Projection
  {
    public static string GetLatLongParametersString()
    {
      return "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs";
    }

    public static string GetGoogleMapParametersString()
    {
      return "+proj=merc +a=6378137 +b=6378137 +lat_ts=0.0 +lon_0=0.0 +x_0=0.0 +y_0=0 +k=1.0 +units=m +nadgrids=@null +no_defs";
    }
  }

  // Spherical Mercator metres and latitude/longitude degrees, either way.
  public class Proj4Projection
  {
    const double Radius = 6378137;
    readonly bool internalMercator;
    readonly bool externalMercator;

    public Proj4Projection(string internalProjectionParameters, string externalProjectionParameters)
    {
      // Only +proj=merc is recognised; any other parameter string is taken as unprojected degrees,
      // where Proj4 would apply the projection it names.
      internalMercator = internalProjectionParameters.Contains("+proj=merc");
      externalMercator = externalProjectionParameters.Contains("+proj=merc");
    }

    public void Open()
    {
    }

    public void Close()
    {
    }

    public BaseShape ConvertToInternalProjection(BaseShape shape)
    {
      var result = new BaseShape();
      foreach (PointShape point in shape.Points)
      {
        if (externalMercator && !internalMercator)
        {
          result.Points.Add(new PointShape(point.X / Radius * 180 / Math.PI, (2 * Math.Atan(Math.Exp(point.Y / Radius)) - Math.PI / 2) * 180 / Math.PI));
        }
        else if (internalMercator && !externalMercator)
        {
          result.Points.Add(new PointShape(point.X * Math.PI / 180 * Radius, Math.Log(Math.Tan(Math.PI / 4 + point.Y * Math.PI / 360)) * Radius));
        }
        else
        {
          result.Points.Add(point);
        }
      }

      return result;
    }
  }

  public static class Geohash
  {
    const string Base32 = "0123456789bcdefghjkmnpqrstuvwxyz";

    public static string ConvertToGeohash(double latitude, double longitude, int precision)
    {
      double[] latitudeRange = { -90, 90 };
      double[] longitudeRange = { -180, 180 };
      var hash = new StringBuilder();
      for (int bit = 0, value = 0; hash.Length < precision; bit++)
      {
        double[] range = bit % 2 == 0 ? longitudeRange : latitudeRange;
        double coordinate = bit % 2 == 0 ? longitude : latitude;
        double middle = (range[0] + range[1]) / 2;
        value = value * 2 + (coordinate >= middle ? 1 : 0);
        range[coordinate >= middle ? 0 : 1] = middle;
        if (bit % 5 == 4)
        {
          hash.Append(Base32[value]);
          value = 0;
        }
      }

      return hash.ToString();
    }
  }
}
