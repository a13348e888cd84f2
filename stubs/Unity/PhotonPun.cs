// Stand-in for Photon's Unity package namespace Photon.Pun, named only in using lines.
namespace Photon.Pun
{
    public static class PhotonNetwork
    {
    }
}
