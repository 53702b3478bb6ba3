using System.Collections;
using UnityEngine;

namespace Water
{
    /// <summary>
    /// Moves the water of one piece: a fill raises it and then passes it on to the piece's other
    /// exits, a drain lowers it. One runs at a time, and it counts in
    /// ConnectionManager.waterAnimsCounter while it runs. A connector's waterfall is its first child.
    /// </summary>
    public class WaterFilling : MonoBehaviour
    {
        private Coroutine waterAnim;
        private bool animating;

        public void FillFromConnector(ModuleConnector connector)
        {
            FillFromConnector(connector, true);
        }

        /// <summary>
        /// A delayed fill waits AfterWaterAnimDelay first, the time the water takes to come over from
        /// the neighbour that has just filled.
        /// </summary>
        public void FillFromConnector(ModuleConnector connector, bool delayed)
        {
            StartWaterAnim(Fill(connector, delayed));
        }

        /// <summary>
        /// Also cancels a fill still running here, so the piece passes nothing on.
        /// </summary>
        public void DrainFromConnector(ModuleConnector connector)
        {
            StartWaterAnim(Drain(connector.waterMeshAnim));
        }

        public void StartWaterFall(ModuleConnector connector)
        {
            connector.transform.GetChild(0).gameObject.SetActive(true);
        }

        /// <summary>
        /// The last water keeps falling for AfterWaterAnimDelay, unless the connector pours again by
        /// then.
        /// </summary>
        public void StopWaterFall(ModuleConnector connector)
        {
            StartCoroutine(WaterFallEnd(connector));
        }

        public void StopWaterFallInstantly(ModuleConnector connector)
        {
            connector.transform.GetChild(0).gameObject.SetActive(false);
        }

        private void StartWaterAnim(IEnumerator anim)
        {
            StopWaterAnim();
            animating = true;
            ConnectionManager.Instance.waterAnimsCounter++;
            waterAnim = StartCoroutine(anim);
        }

        private void StopWaterAnim()
        {
            if (animating)
            {
                StopCoroutine(waterAnim);
                FinishWaterAnim();
            }
        }

        private void FinishWaterAnim()
        {
            animating = false;
            ConnectionManager.Instance.waterAnimsCounter--;
        }

        /// <summary>
        /// The level rises from wherever it is at WaterOutAnimSpeed per second. The fill is off the
        /// count before the exits hear of it, so a win check run by those events sees only the
        /// animations still going.
        /// </summary>
        private IEnumerator Fill(ModuleConnector connector, bool delayed)
        {
            if (delayed)
            {
                yield return new WaitForSeconds(ConnectionManager.Instance.AfterWaterAnimDelay);
            }

            float level = connector.GetWaterLevel();

            while (level < 1f)
            {
                yield return null;
                level = Mathf.MoveTowards(level, 1f, ConnectionManager.Instance.WaterOutAnimSpeed * Time.deltaTime);
                connector.waterMeshAnim.SetWaterLevel(level);
            }

            FinishWaterAnim();

            foreach (ModuleConnector exit in GetComponent<AbstractShape>().GetExits())
            {
                if (exit != connector)
                {
                    connector.waterMeshAnim.ConnectorFilled(exit, level);
                }
            }
        }

        private IEnumerator Drain(WaterMeshAnim meshAnim)
        {
            float level = meshAnim.waterLevelPerConnector[0];

            while (level > 0f)
            {
                yield return null;
                level = Mathf.MoveTowards(level, 0f, ConnectionManager.Instance.WaterOutAnimSpeed * Time.deltaTime);
                meshAnim.SetWaterLevel(level);
            }

            FinishWaterAnim();
        }

        private IEnumerator WaterFallEnd(ModuleConnector connector)
        {
            yield return new WaitForSeconds(ConnectionManager.Instance.AfterWaterAnimDelay);

            if (connector.WaterState != WaterStateEnum.WaterFall)
            {
                StopWaterFallInstantly(connector);
            }
        }
    }
}
