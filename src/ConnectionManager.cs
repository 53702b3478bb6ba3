/*
 * Tracks water flowing through rotatable aqueduct shapes on the board. InitConnections collects
 * every shape's exit connectors into modules and groups the exits of each multi-exit shape; two
 * connectors count as joined when their XZ positions nearly coincide. Water starts at the first
 * starter connector, and each ConnectorFilled event extends path to the joined neighbour or opens
 * a waterfall at a dead end or rotating neighbour. When a rotation begins, path is rebuilt from
 * zeroConnector and BrakeChain switches off connectors that left or joined it; when it ends,
 * StartWater reconnects waterfalls at the shape's exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using Water;

public class ConnectionManager : MonoBehaviour
{
    public static ConnectionManager Instance;

    public AfterRotateDust dust;
    private BoardManager boardManager;
    private List<ModuleConnector> modules;
    /// <summary>
    /// Exit connectors grouped per shape; only shapes with two or more exits appear here.
    /// </summary>
    private List<List<ModuleConnector>> groupsList;
    /// <summary>
    /// Connectors currently reached by water, in the order they were added; FindFinalModule,
    /// StartWater and GetYAtSameConnector all search it.
    /// </summary>
    [SerializeField] private List<ModuleConnector> path;
    /// <summary>
    /// Previous path kept by OnRotateStart so BrakeChain can compare it with the rebuilt one.
    /// </summary>
    [SerializeField] private List<ModuleConnector> oldPath;
    private List<AbstractShape> shapeList;
    public int waterAnimsCounter = 0;
    /// <summary>
    /// Starter connector chosen by StartWaterFromZeroConnector and used as the root of every path
    /// rebuild.
    /// </summary>
    private ModuleConnector zeroConnector;
    /// <summary>
    /// Connectors found in exactly one of path and oldPath at the last BrakeChain.
    /// </summary>
    public List<ModuleConnector> Diff;

    public float AfterWaterAnimDelay = 0.5f;
    public float WaterOutAnimSpeed = 2f;
    /// <summary>
    /// Set once any Tee shape is found in InitConnections; nothing here sets it back to false.
    /// </summary>
    public bool HasTeeAq { get; private set; }

    public delegate void FinishRotateDelegate();

    public event FinishRotateDelegate FinishRotateEvent;

    public delegate void WaterFallTurnedOnDelegate();

    public event WaterFallTurnedOnDelegate WaterFallTurnedOnEvent;

    /// <summary>
    /// Set by FindFinalModuleFrom when a final connector is reached; this class never clears it.
    /// </summary>
    public bool IsFinalModuleBeforeLoseFound = false;

    public delegate void WaterFallTurnOffDelegate();

    public event WaterFallTurnOffDelegate WaterFallTurnOffEvent;

    public delegate void ExitFoundDelegate();

    public event ExitFoundDelegate ExitFoundEvent;

    public delegate void ExitLostDelegate();

    public event ExitLostDelegate ExitLostEvent;

    public event Action WaterConnected;

    private void Awake()
    {
        // The first instance becomes Instance; a later one destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDisable()
    {
        if (shapeList != null)
        {
            shapeList.ForEach(c =>
            {
                c.RotateFinishEvent -= OnRotateFinish;
                c.RotateStartEvent -= OnRotateStart;
                if (c.RefWaterAnim != null)
                {
                    c.RefWaterAnim.ConnectorFilledEvent -= OnConnectorFilled;
                }
            });
        }
        if (SceneController.Instance != null)
        {
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear -= OnSkyBecomeClear;
        }
    }

    private void OnEnable()
    {
        if (SceneController.Instance != null)
        {
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear += OnSkyBecomeClear;
        }
    }

    private void OnSkyBecomeClear()
    {
        // Water starts only once the sky clears, unless Start already launched it in a generation
        // room.
        StartWaterFromZeroConnector();
        GameManager.Instance.gameRunning = true;
        SoundManager.Instance.PlaySound(AudioClipEnum.WaterStreamIn);
    }

    public bool FindFinalModule()
    {
        // True when any connector on the current path is a final one.
        for (int i = 0; i < path.Count; i++)
        {
            if (path[i].IsFinal)
            {
                return true;
            }
        }
        return false;
    }

    void InitConnections()
    {
        boardManager = BoardManager.Instance;

        // Keeps only cells holding an AbstractShape below them; each such cell yields its first
        // found shape.
        shapeList = boardManager
            .boardCellList.Where(cell => cell.GetComponentInChildren<AbstractShape>() != null)
            .Select(cell => cell.GetComponentInChildren<AbstractShape>()).ToList();
        // Handlers added here are removed in Dispose and OnDisable, so running InitConnections
        // twice without Dispose would make every event fire twice.
        shapeList.ForEach(c =>
        {
            c.RotateFinishEvent += OnRotateFinish;
            c.RotateStartEvent += OnRotateStart;
            if (c.RefWaterAnim != null)
            {
                c.RefWaterAnim.ConnectorFilledEvent += OnConnectorFilled;
            }

            if (c.ShapeType == ShapeTypeEnum.Tee && !HasTeeAq)
            {
                HasTeeAq = true;
            }
        });
        // Flat list of every exit on the board; FindTheSameConnector searches it for neighbours.
        modules = shapeList.SelectMany(t => t.GetExits()).ToList();

        // Exits are grouped by their shape's world position and groups of one are dropped.
        // Example: a shape at (3,0,5) with two exits gives one group of two; a single-exit shape
        // gives none.
        var sameExits = modules.GroupBy(v => v.GetComponentInParent<AbstractShape>().transform.position).Where(g => g.Count() > 1)
            .Select(g => g).ToList();

        groupsList = new List<List<ModuleConnector>>();

        foreach (var group in sameExits)
        {
            List<ModuleConnector> groupItem = new List<ModuleConnector>();
            foreach (var sameExit in group)
            {
                groupItem.Add(sameExit);
            }

            groupsList.Add(groupItem);
        }
    }

    private void Start()
    {
        InitConnections();
        GameManager.Instance.RestartEvent += OnRestart;
        if (GameManager.Instance.IsGenerationRoom)
        {
            // Generation rooms start the water without waiting for the sky to clear; Invoke defers
            // the call instead of running it inside Start.
            Invoke("StartWaterFromZeroConnector", 0f);
        }
    }

    private void OnRestart()
    {
        // Unsubscribing first keeps the re-subscribe in InitConnections from doubling handlers.
        Dispose();
        InitConnections();
    }

    List<ModuleConnector> FindGroupWith(ModuleConnector connector)
    {
        // Linear scan over all groups; returns null when the connector belongs to a single-exit
        // shape.
        for (int i = 0; i < groupsList.Count; i++)
        {
            for (int j = 0; j < groupsList[i].Count; j++)
            {
                if (groupsList[i][j] == connector)
                {
                    return groupsList[i];
                }
            }
        }
        return null;
    }

    bool FindSimilarConnector(ModuleConnector connector, List<ModuleConnector> list)
    {
        // True when connector equals path[i] for some i below list.Count; both callers pass path
        // as list, so this acts as a membership test on path.
        bool isExist = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (connector == path[i])
            {
                isExist = true;
            }
        }
        return isExist;
    }

    /// <summary>
    /// Depth-first walk that rebuilds path: every exit of the entered shape is added unless already
    /// present, and from each exit other than the entry the walk crosses to the touching connector
    /// in modules. Connectors already on path stop the recursion, and a rotating neighbour is never
    /// entered, so a turning shape cuts the chain there.
    /// </summary>
    void FindPathFrom(ModuleConnector connector)
    {
        // A shape with a single exit has no group: its one connector is the whole group.
        List<ModuleConnector> list = FindGroupWith(connector) ?? new List<ModuleConnector> { connector };
        for (int i = 0; i < list.Count; i++)
        {
            if (FindSimilarConnector(list[i], path))
            {
                continue;
            }

            path.Add(list[i]);

            if (connector != list[i])
            {
                var findConnector = FindTheSameConnector(list[i], modules);
                if (findConnector != null)
                {
                    bool hasSimilarConnector = FindSimilarConnector(findConnector, path);
                    if (!findConnector.InRotating && !hasSimilarConnector)
                    {
                        FindPathFrom(findConnector);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks like FindPathFrom but records nothing, setting IsFinalModuleBeforeLoseFound as soon as
    /// a final connector is met.
    /// </summary>
    void FindFinalModuleFrom(ModuleConnector connector)
    {
        List<ModuleConnector> list = FindGroupWith(connector);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].IsFinal)
            {
                IsFinalModuleBeforeLoseFound = true;
                return;
            }

            if (connector != list[i])
            {
                var findConnector = FindTheSameConnector(list[i], modules);
                if (findConnector != null)
                {
                    FindFinalModuleFrom(findConnector);
                }
            }
        }
    }

    /// <summary>
    /// Switches each water-carrying connector on path to WaterTurnOff; valves and the starter drain
    /// their filling, and open waterfalls stop.
    /// </summary>
    public void DrainAllWater()
    {
        for (int i = 0; i < path.Count; i++)
        {
            if (path[i].WaterState == WaterStateEnum.WaterTurnOn)
            {
                path[i].WaterState = WaterStateEnum.WaterTurnOff;

                // IsValve is cleared before draining so the connector no longer counts as a fill
                // source.
                if (path[i].IsValve || path[i].IsStarter)
                {
                    path[i].IsValve = false;
                    path[i].waterFilling.DrainFromConnector(path[i]);
                }
            }
            else if (path[i].WaterState == WaterStateEnum.WaterFall)
            {
                path[i].WaterState = WaterStateEnum.WaterTurnOff;
                // A final connector's outflow is the exit itself, so no waterfall event or stop is
                // issued for it.
                if (path[i].IsFinal)
                {
                    continue;
                }
                if (WaterFallTurnOffEvent != null)
                {
                    WaterFallTurnOffEvent();
                }
                path[i].waterFilling.StopWaterFall(path[i]);

                if (path[i].IsValve)
                {
                    path[i].IsValve = false;
                    path[i].waterFilling.DrainFromConnector(path[i]);
                }
            }
        }
    }

    private void OnConnectorFilled(ModuleConnector connector, float waterLevelOnConnector)
    {
        // Only connectors still switched off react, so a repeated fill event for a connector
        // already on path does nothing.
        if (connector.WaterState == WaterStateEnum.WaterTurnOff)
        {
            connector.WaterState = WaterStateEnum.WaterTurnOn;
            path.Add(connector);
            var findConnector = FindTheSameConnector(connector, modules);

            // No neighbour means an open end: a final connector raises ExitFoundEvent, while any
            // other connector, or a final one with no subscribers, pours out as a waterfall.
            if (findConnector == null)
            {
                if ((ExitFoundEvent != null) && (connector.IsFinal))
                {
                    ExitFoundEvent();
                    return;
                }
                else
                {
                    connector.WaterState = WaterStateEnum.WaterFall;
                    connector.waterFilling.StartWaterFall(connector);

                    if (WaterFallTurnedOnEvent != null)
                    {
                        WaterFallTurnedOnEvent();
                    }

                    return;
                }
            }

            // The neighbour's shape is turning, so water spills here until OnRotateFinish calls
            // StartWater.
            if (findConnector.InRotating)
            {
                connector.WaterState = WaterStateEnum.WaterFall;
                connector.waterFilling.StartWaterFall(connector);

                if (WaterFallTurnedOnEvent != null)
                {
                    WaterFallTurnedOnEvent();
                }

                return;
            }

            // Water passes only from higher to lower level. Example: arriving at 0.8 into a
            // neighbour at 0.3, the neighbour becomes a valve and fills; arriving at 0.3 into one
            // at 0.8, nothing changes.
            if (findConnector.waterMeshAnim.waterLevelPerConnector[(int)findConnector.type] < waterLevelOnConnector)
            {
                findConnector.IsValve = true;
                findConnector.WaterState = WaterStateEnum.WaterTurnOn;
                findConnector.waterFilling.FillFromConnector(findConnector);
                path.Add(findConnector);
            }
        }
    }

    private void OnRotateStart(Shape shape)
    {
        if (!GameManager.Instance.IsGenerationRoom)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.AqueductTap);
        }

        // Flags are set before the path rebuild below so FindPathFrom will not enter this shape.
        foreach (var item in shape.GetExits().ToList())
        {
            item.InRotating = true;
        }

        List<ModuleConnector> list = shape.GetExits().ToList();

        int count = 0;
        for (int i = 0; i < list.Count; i++)
        {
            // Finds the connector on path that touches this exit, the neighbour water flows
            // through.
            var findConnector = FindTheSameConnector(list[i], path);

            if (findConnector != null)
            {
                if (findConnector.WaterState == WaterStateEnum.WaterTurnOn)
                {
                    findConnector.WaterState = WaterStateEnum.WaterFall;
                    findConnector.waterFilling.StartWaterFall(findConnector);

                    if (WaterFallTurnedOnEvent != null)
                    {
                        WaterFallTurnedOnEvent();
                    }
                    count++;
                }
            }
        }
        // If no flowing neighbour touched the shape, water was not passing through it and path
        // stays as is.
        if (count == 0)
        {
            return;
        }

        // The old list is kept whole and a new one built, so BrakeChain can compare the two.
        oldPath = path;
        path = new List<ModuleConnector>();

        FindPathFrom(zeroConnector);

        BrakeChain();
    }

    /// <summary>
    /// Same waterfall switch as the loop in OnRotateStart, without counting or rebuilding path.
    /// </summary>
    void StartWaterFallFromConnectors(Shape shape)
    {
        ModuleConnector[] list = shape.GetExits();
        for (int i = 0; i < list.Length; i++)
        {
            var findConnector = FindTheSameConnector(list[i], path);
            if (findConnector != null)
            {
                if (findConnector.WaterState == WaterStateEnum.WaterTurnOn)
                {
                    findConnector.WaterState = WaterStateEnum.WaterFall;
                    findConnector.waterFilling.StartWaterFall(findConnector);

                    if (WaterFallTurnedOnEvent != null)
                    {
                        WaterFallTurnedOnEvent();
                    }
                }
            }
        }
    }

    private void OnRotateFinish(Shape shape)
    {
        if (!GameManager.Instance.IsGenerationRoom)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.AqFinishRotate);
        }

        dust.OnRotateFinish(shape);

        // Flags are cleared before FinishRotateEvent and StartWater, so listeners and later fills
        // treat the shape as connectable again.
        foreach (var item in shape.GetExits().ToList())
        {
            item.InRotating = false;
        }

        if (FinishRotateEvent != null)
        {
            FinishRotateEvent();
        }

        StartWater(shape);
    }

    private void DrainConsistently()
    {
    }

    void BrakeChain()
    {
        // Symmetric difference of the two paths. Example: old {A,B,C} and new {A,D} give Diff
        // {D,B,C}, while A keeps its water.
        Diff = (path.Except(oldPath).Union(oldPath.Except(path))).ToList();

        for (int i = 0; i < Diff.Count; i++)
        {
            if (Diff[i].WaterState == WaterStateEnum.WaterTurnOn)
            {
                Diff[i].WaterState = WaterStateEnum.WaterTurnOff;

                if (Diff[i].IsValve)
                {
                    Diff[i].IsValve = false;
                    Diff[i].waterFilling.DrainFromConnector(Diff[i]);
                }
                // Water lost on a final connector means the exit is no longer reached.
                if (Diff[i].IsFinal)
                {
                    if (ExitLostEvent != null)
                    {
                        ExitLostEvent();
                    }
                }
            }
            else if (Diff[i].WaterState == WaterStateEnum.WaterFall)
            {
                Diff[i].WaterState = WaterStateEnum.WaterTurnOff;
                if (Diff[i].IsFinal)
                {
                    if (ExitLostEvent != null)
                    {
                        ExitLostEvent();
                    }
                }
                else
                {
                    if (WaterFallTurnOffEvent != null)
                    {
                        WaterFallTurnOffEvent();
                    }

                    Diff[i].waterFilling.StopWaterFall(Diff[i]);

                    if (Diff[i].IsValve)
                    {
                        Diff[i].IsValve = false;
                        Diff[i].waterFilling.DrainFromConnector(Diff[i]);
                    }
                }
            }
        }
    }

    void StartWaterFromZeroConnector()
    {
        path = new List<ModuleConnector>();
        bool isExist = false;
        // Takes the first starter met while scanning groupsList in order; since groups hold only
        // multi-exit shapes, a starter on a single-exit shape is not found here.
        for (int i = 0; i < groupsList.Count; i++)
        {
            for (int j = 0; j < groupsList[i].Count; j++)
            {
                if (groupsList[i][j].IsStarter)
                {
                    path.Add(groupsList[i][j]);
                    isExist = true;
                    break;
                }
            }

            if (isExist)
            {
                break;
            }
        }

        // With no starter, path stays empty and zeroConnector keeps its previous value.
        if (path.Count > 0)
        {
            zeroConnector = path[0];
            zeroConnector.WaterState = WaterStateEnum.WaterTurnOn;
            var shape = zeroConnector.transform.parent;
            var filling = shape.GetComponentInChildren<WaterFilling>();
            filling.FillFromConnector(zeroConnector, false);
        }
    }

    public void StartWater(Shape shape)
    {
        List<ModuleConnector> exits = shape.GetExits().ToList();
        int count = exits.Count;

        for (int i = 0; i < count; i++)
        {
            // Only exits touching a waterfall on path are reconnected; touching connectors in any
            // other state are skipped.
            var findConnector = FindTheSameConnector(exits[i], path);
            if (findConnector != null)
            {
                var state = findConnector.WaterState;
                if (state != WaterStateEnum.WaterFall)
                {
                    continue;
                }
                // The neighbour stops spilling at once and turns back on, then this exit is
                // switched on, added to path and filled as a valve, raising WaterConnected for
                // each join.
                findConnector.WaterState = WaterStateEnum.WaterTurnOn;
                findConnector.waterFilling.StopWaterFallInstantly(findConnector);

                if (WaterFallTurnOffEvent != null)
                {
                    WaterFallTurnOffEvent();
                }

                exits[i].WaterState = WaterStateEnum.WaterTurnOn;
                path.Add(exits[i]);
                exits[i].IsValve = true;
                exits[i].waterFilling.FillFromConnector(exits[i], false);

                if (WaterConnected != null)
                {
                    WaterConnected();
                }
            }
        }
    }

    public void Dispose()
    {
        // Mirrors the subscriptions made in InitConnections.
        shapeList.ForEach(c =>
        {
            c.RotateFinishEvent -= OnRotateFinish;
            c.RotateStartEvent -= OnRotateStart;
            if (c.RefWaterAnim != null)
            {
                c.RefWaterAnim.ConnectorFilledEvent -= OnConnectorFilled;
            }
        });
    }

    /// <summary>
    /// Returns the first entry whose XZ position lies within about 0.32 units of connector, never
    /// connector itself; the parameter hides the modules field, so callers choose between modules
    /// and path.
    /// </summary>
    ModuleConnector FindTheSameConnector(ModuleConnector connector, List<ModuleConnector> modules)
    {
        for (int i = 0; i < modules.Count; i++)
        {
            if (CompareTwoConnectors(modules[i], connector))
            {
                return modules[i];
            }
        }
        return null;
    }

    private bool CompareTwoConnectors(ModuleConnector connector1, ModuleConnector connector2)
    {
        float resultDistance;
        var position1 = connector1.transform.position;
        var position2 = connector2.transform.position;
        var x = position1.x - position2.x;
        var z = position1.z - position2.z;
        // Squared XZ distance with Y ignored. Example: (1,0,2) and (1.2,5,2.1) give
        // 0.04+0.01=0.05, under 0.1, so they match.
        resultDistance = x * x + z * z;
        if (connector1 != connector2)
            if (resultDistance < 0.1f)
            {
                return true;
            }

        return false;
    }

    public float GetYAtSameConnector(ModuleConnector connector)
    {
        var findConnector = FindTheSameConnector(connector, path);

        // -1 signals that no touching connector is on path.
        return findConnector == null ? -1 : findConnector.GetWaterLevel();
    }

    private bool CheckForWaterInConnectedAq(ModuleConnector connector)
    {
        // True when any exit of the connector's shape carries water; a null connector gives false.
        if (connector != null)
        {
            var list = connector.GetComponentInParent<AbstractShape>().GetExits().ToList();
            foreach (var connectorInShape in list)
            {
                if (connectorInShape.WaterState == WaterStateEnum.WaterTurnOn)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
