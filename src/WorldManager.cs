using UnityEngine;
using System.Collections.Generic;

public class WorldManager : MonoBehaviour
{
    static WorldManager instance = null;
    public static WorldManager Instance { get { return instance; } }

    [SerializeField] int gridWidth = 5;
    [SerializeField] int gridHeight = 9;
    [SerializeField] GameObject nodePrefab;
    [SerializeField] GameObject connectionPrefab;
    [SerializeField] GameObject brokenConnectionVfx;
    public Color NodeBaseColor;
    GridNode2D[,] grid;
    BasicPool brokenConnectionPool;
    List<Connection> connections = new List<Connection>();
    List<Point2D> occupiedNodes = new List<Point2D>();
    List<int> brokenConnections = new List<int>();

    public static Vector2 WorldSize { get { return UIManager.Instance.ScreenSize; } }
    public int GridWidth { get { return gridWidth; } }
    public int GridHeight { get { return gridHeight; } }
    public GridNode2D CenterNode { get { return grid[GridWidth / 2, GridHeight / 2]; } }
    public List<Point2D> OccupiedNodes { get { return occupiedNodes; } }

    void Awake()
    {
        if ( instance != null && instance != this )
        {
            Destroy( this.gameObject );
            return;
        }
        instance = this;

        //create relevant data structures
        grid = new GridNode2D[GridWidth, GridHeight];
        brokenConnectionPool = new BasicPool( brokenConnectionVfx, "BrokenConnection", 12, transform );

        //create the entire world
        Create();

        //subscribe to game callbacks on game lifecycle
        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameExit += OnGameExit;
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;
    }

    void OnDestroy()
    {
        GameManager.OnBeginGame -= OnBeginGame;
        GameManager.OnGameExit -= OnGameExit;
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;
    }

    void Update()
    {
        for ( int i = 0; i < brokenConnections.Count; ++i )
        {
            connections[brokenConnections[i]].Update();
        }
    }

    void OnBeginGame()
    {
        gameObject.SetActive(true);

        //clear node colours
        for ( int row = 0; row < GridHeight; ++row )
        {
            for ( int col = 0; col < GridWidth; ++col )
            {
                grid[col, row].Reset();
            }
        }
        //remove all node indices from occupiedNodes list
        occupiedNodes.Clear();
    }
    void OnGameExit()
    {
        gameObject.SetActive(false);
    }
    void OnPause() { }
    void OnResume() { }

    // ================================================================================
    void Create()
    {
        //---HORIZONTAL GRID LAYOUT
        for ( int row = 0; row < GridHeight; ++row )
        {
            for ( int col = 0; col < GridWidth; ++col )
            {
                Vector3 nodePos = new Vector3(((col + 1) * (WorldSize.x / (GridWidth + 1))), 
                    ((row + 1) * (WorldSize.y / (GridHeight+1))), 0.0f) - new Vector3(WorldSize.x / 2, WorldSize.y / 2, 0);
                GameObject node = Instantiate(nodePrefab, nodePos, Quaternion.Euler(0.0f, 0.0f, 45.0f)) as GameObject;
                grid[col, row] = new GridNode2D(nodePos, new Point2D(col, row), node);
                node.transform.parent = transform;
            }
        }

        //create horizontal connections
        for ( int row = 0; row < GridHeight; ++row )
        {
            GameObject conn = null;
            for ( int col = 0; col < GridWidth - 1; ++col )
            {
                //standard inner connection
                Vector3 connPos = Vector3.Lerp(grid[col, row].Position, grid[col+1, row].Position, 0.5f);
                GameObject connection = Instantiate(connectionPrefab, connPos,
                    Quaternion.Euler(0.0f, 0.0f, 0.0f)) as GameObject;
                connection.transform.localScale = Vector3.Scale(connection.transform.localScale, UIManager.Instance.RelativeAspect);
                connection.transform.parent = transform;
                connections.Add(new Connection(grid[col, row], grid[col + 1, row], new GameObject[1] { connection }));

                //outer connection (first)
                if ( col == 0 )
                {
                    connPos -= new Vector3(WorldSize.x / (GridWidth + 1) * 1.05f, 0.0f, 0.0f);
                    connection = Instantiate( connectionPrefab, connPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) ) as GameObject;
                    connection.transform.localScale = Vector3.Scale( connection.transform.localScale, UIManager.Instance.RelativeAspect ) + new Vector3(0.2f, 0.0f, 0.0f);
                    connection.transform.parent = transform;
                    conn = connection;
                }
                //outer connection (last)
                else if ( col == GridWidth - 2 )
                {
                    connPos += new Vector3( WorldSize.x / (GridWidth + 1) * 1.05f, 0.0f, 0.0f );
                    connection = Instantiate( connectionPrefab, connPos, Quaternion.Euler( 0.0f, 0.0f, 0.0f ) ) as GameObject;
                    connection.transform.localScale = Vector3.Scale( connection.transform.localScale, UIManager.Instance.RelativeAspect ) + new Vector3( 0.2f, 0.0f, 0.0f );
                    connection.transform.parent = transform;

                    connections.Add( new Connection( grid[0, row], grid[GridWidth - 1, row], new GameObject[2] { conn, connection } ) );
                }
            }
        }

        //create vertical connections
        for ( int col = 0; col < GridWidth; ++col )
        {
            GameObject conn = null;
            for ( int row = 0; row < GridHeight - 1; ++row )
            {
                //standard inner connection
                Vector3 connPos = Vector3.Lerp( grid[col, row].Position, grid[col, row + 1].Position, 0.5f );
                GameObject connection = Instantiate( connectionPrefab, connPos,
                    Quaternion.Euler( 0.0f, 0.0f, 90.0f ) ) as GameObject;
                connection.transform.localScale = Vector3.Scale( connection.transform.localScale, UIManager.Instance.RelativeAspect );
                connection.transform.parent = transform;
                connections.Add( new Connection( grid[col, row], grid[col, row + 1], new GameObject[1] { connection } ) );

                //outer connection (bottom)
                if ( row == 0 )
                {
                    connPos -= new Vector3( 0.0f, WorldSize.y / (GridHeight + 1) * 1.05f, 0.0f );
                    connection = Instantiate( connectionPrefab, connPos, Quaternion.Euler( 0.0f, 0.0f, 90.0f ) ) as GameObject;
                    connection.transform.localScale = Vector3.Scale( connection.transform.localScale, UIManager.Instance.RelativeAspect ) + new Vector3( 0.2f, 0.0f, 0.0f );
                    connection.transform.parent = transform;
                    conn = connection;
                }
                //outer connection (top)
                else if ( row == GridHeight - 2 )
                {
                    connPos += new Vector3( 0.0f, WorldSize.y / (GridHeight + 1) * 1.05f, 0.0f );
                    connection = Instantiate( connectionPrefab, connPos, Quaternion.Euler( 0.0f, 0.0f, 90.0f ) ) as GameObject;
                    connection.transform.localScale = Vector3.Scale( connection.transform.localScale, UIManager.Instance.RelativeAspect ) + new Vector3( 0.2f, 0.0f, 0.0f );
                    connection.transform.parent = transform;

                    connections.Add( new Connection( grid[col, 0], grid[col, GridHeight - 1], new GameObject[2] { conn, connection } ) );
                }
            }
        }
    }

    public Point2D PositionToGrid(Vector3 position)
    {        
        return new Point2D(Mathf.RoundToInt( (position.x + WorldSize.x/2.0f) / (WorldSize.x/GridWidth) - 0.5f), 
            Mathf.RoundToInt( (position.y + WorldSize.y/2.0f) / (WorldSize.y/GridHeight) - 0.5f));
    }
    public Vector3 GridToPosition(Point2D gridPosition)
    {
        return GridToPosition(gridPosition.x, gridPosition.y);
    }
    public Vector3 GridToPosition(int x, int y)
    {
        return grid[x, y].Position;
    }
    public GridNode2D GetNode(int x, int y)
    {
        return IsValidGridIndex(new Point2D(x, y)) ? grid[x, y] : null;
    }
    public GridNode2D GetNode(Point2D index)
    {
        return IsValidGridIndex(index) ? grid[index.x, index.y] : null;
    }
    public GridNode2D IsOnNode(Vector2 position, float tolerance)
    {        
        for ( int row = 0; row < GridHeight; ++row )
        {
            for ( int col = 0; col < GridWidth; ++col )
            {
                float distance = Vector2.Distance(grid[col, row].Position, position);
                if ( distance < tolerance )
                {
                    return grid[col, row];
                }
            }
        }
        return null;
    }
    public bool IsValidGridIndex(Point2D index)
    {
        return index.x >= 0 && index.x < GridWidth &&
            index.y >= 0 && index.y < GridHeight;
    }
    public Point2D GetRandomGridIndex()
    {
        return new Point2D(Random.Range(0, GridWidth), Random.Range(0, GridHeight));
    }
    public Point2D GetAvailableGridIndex()
    {
        List<Point2D> openNodes = GetAvailableGridNodes();
        int random = Random.Range(0, openNodes.Count);
        //with every node taken, any node is given
        return openNodes.Count > 0 ? openNodes[random] : GetRandomGridIndex();
    }
    public void NodeLightOn(Point2D index, Color colour)
    {
        if ( IsValidGridIndex(index) )
        {            
            grid[index.x, index.y].LightOn(colour);
            AddOccupiedNodes(index);
        }
        else
        {
#if LOGGING_ON
            Debug.LogWarning("[WorldManager]::Attempted to highlight an invalid grid node: " + index.ToString());
#endif
        }
    }
    public void NodeLightOff(Point2D index, Color colour)
    {
        if ( IsValidGridIndex(index) )
        {            
            grid[index.x, index.y].LightOff(colour);
            //the node stays occupied while another light remains on it
            if ( !grid[index.x, index.y].IsLit )
            {
                RemoveOccupiedNodes(index);
            }
        }
        else
        {
#if LOGGING_ON
            Debug.LogWarning("[WorldManager]::Attempted to load an invalid grid node: " + index.ToString());
#endif
        }
    }
    public List<Point2D> GetAvailableGridNodes()
    {
        //create a list containing every node index
        List<Point2D> nodes = new List<Point2D>();
        for ( int row = 0; row < GridHeight; ++row )
        {
            for ( int col = 0; col < GridWidth; ++col )
            {
                nodes.Add(new Point2D(col, row));
            }
        }

        //determine all occupied nodes
        List<Point2D> occupied = new List<Point2D>();
        occupied.AddRange(OccupiedNodes);
        occupied.AddRange(EnemyManager.Instance.OccupiedGridNodes());
        occupied.AddRange(FragManager.Instance.OccupiedGridNodes());

        //remove all identical nodes
        nodes.RemoveAll(x => occupied.Contains(x));

        return nodes;
    }
    public void AddOccupiedNodes(params Point2D[] positions)
    {
        for ( int i = 0; i < positions.Length; ++i )
        {
            if ( !occupiedNodes.Contains(positions[i]) )
            {
                occupiedNodes.Add(positions[i]);
            }
        }
    }
    public void RemoveOccupiedNodes(params Point2D[] positions)
    {
        for ( int i = 0; i < positions.Length; ++i )
        {
            if ( occupiedNodes.Contains(positions[i]) )
            {
                occupiedNodes.Remove(positions[i]);
            }
        }
    }
    public void CloseConnection(GridNode2D a, GridNode2D b, float duration)
    {
        if ( IsValidGridIndex(a.Index) && IsValidGridIndex(b.Index) )
        {
            foreach ( var conn in connections )
            {
                if ( conn.Match(a, b) )
                {
                    conn.CloseForDuration(duration);
                    int index = connections.IndexOf(conn);
                    if ( !brokenConnections.Contains( index ) )
                    {
                        brokenConnections.Add(index);
                    }
                }
            }
        }
    }
    public void CloseRandomConnection(float duration)
    {
        int index = Random.Range(0, connections.Count);
        connections[index].CloseForDuration(duration);
        if ( !brokenConnections.Contains( index ) )
        {
            brokenConnections.Add(index);
        }
    }
    public void OpenAllConnections()
    {
        for ( int i = 0; i < brokenConnections.Count; ++i )
        {
            connections[brokenConnections[i]].SetClosed(false);
        }
        brokenConnections.Clear();
    }
    public void OpenConnection(int index)
    {
        if ( connections[index].IsClosed )
        {
            connections[index].SetClosed(false);
            brokenConnections.Remove(index);
        }
    }
    public bool IsConnectedClosed( GridNode2D current, Vector3 velocity )
    {
        if ( current == null )
        {
            Debug.LogWarning("[WorldManager]::Invalid grid node");
            return true;
        }

        int nextX = (int)(current.Index.x + velocity.x);
        int nextY = (int)(current.Index.y + velocity.y);

        //wrap-around checks
        if ( nextX < 0 )
        {
            nextX = GridWidth - 1;
        }
        else if ( nextX >= GridWidth )
        {
            nextX = 0;
        }

        if ( nextY < 0 )
        {
            nextY = GridHeight - 1;
        }
        else if ( nextY >= GridHeight )
        {
            nextY = 0;
        }

        GridNode2D next = grid[nextX, nextY];

        for ( int i = 0; i < connections.Count; ++i )
        {
            if ( connections[i].Match(current, next) )
            {
                return connections[i].IsClosed;
            }
        }
        return true;
    }
    public GameObject GetBrokenConnection()
    {
        return brokenConnectionPool.GetNextInactive();
    }
    public static Pathfinding.World GetEmptyWorld()
    {
        Pathfinding.World world = new Pathfinding.World(Instance.GridWidth, Instance.GridHeight);

        for ( int x = 0; x < world.Right; ++x )
        {
            for ( int y = 0; y < world.Top; ++y )
            {
                world.MarkPosition(new Pathfinding.Point3D(x, y, 0), false);
            }
        }

        return world;
    }
    public static Pathfinding.World GetCurrentWorld()
    {
        Pathfinding.World world = new Pathfinding.World(Instance.GridWidth, Instance.GridHeight);

        for ( int x = 0; x < world.Right; ++x )
        {
            for ( int y = 0; y < world.Top; ++y )
            {
                world.MarkPosition(new Pathfinding.Point3D(x, y, 0), false);
            }
        }

        for ( int i = 0; i < EnemyManager.Instance.ActiveEnemies.Count; ++i )
        {
            Enemy enemy = EnemyManager.Instance.ActiveEnemies[i];
            if ( enemy.Type == EnemyType.Block )
            {
                world.MarkPosition(new Pathfinding.Point3D(enemy.GridPosition.x, enemy.GridPosition.y, 0), true);
            }
        }

        return world;
    }
}

public class GridNode2D
{
    private List<Color> colorStack;
    private SpriteRenderer _renderer;
    private TweenScale _tweenScale;

    public GridNode2D(Vector3 position, Point2D index, GameObject node)
    {
        Position = position;
        Index = index;
        IsOpen = true;
        Node = node;

        _tweenScale = Node.GetComponent<TweenScale>();
        _renderer = Node.GetComponent<SpriteRenderer>();

        colorStack = new List<Color>();
        colorStack.Add(WorldManager.Instance.NodeBaseColor);
    }

    public GameObject Node { get; private set; }
    public Vector3 Position { get; private set; }
    public bool IsOpen { get; set; }
    public Point2D Index { get; private set; }
    public bool IsLit { get { return colorStack.Count > 1; } }

    public Color CurrentColour()
    {
        if ( colorStack.Count == 0 )
        {
            colorStack.Add(WorldManager.Instance.NodeBaseColor);
            return colorStack[0];
        }
        return colorStack[colorStack.Count - 1];
    }

    public void Reset()
    {
        colorStack.Clear();
        colorStack.Add(WorldManager.Instance.NodeBaseColor);

        _renderer.color = colorStack[0];
        _tweenScale.PlayForward();
    }

    public void LightOn(Color colour)
    {
        colorStack.Add(colour);
        _renderer.color = colour;
        _tweenScale.ResetToBeginning();
        _tweenScale.PlayForward();
    }
    public void LightOff(Color colour)
    {        
        bool restore = colour == colorStack[colorStack.Count-1];
        colorStack.Remove(colour);
        if ( restore )
        {            
            _renderer.color = colorStack[colorStack.Count-1];
            _tweenScale.PlayForward();
        }
    }
}

public class Connection
{
    Color currentColor;
    GridNode2D nodeA;
    GridNode2D nodeB;
    List<GameObject> connectionList;
    List<GameObject> brokenConnectionList;
    float closedTimer;
    public bool IsClosed { get; private set; }

    public Connection(GridNode2D nodeA, GridNode2D nodeB, params GameObject[] connections)
    {
        this.nodeA = nodeA;
        this.nodeB = nodeB;
        IsClosed = false;

        connectionList = new List<GameObject>(connections);
        brokenConnectionList = new List<GameObject>();

        //color connections
        foreach ( var conn in connections )
        {
            conn.GetComponent<SpriteRenderer>().color = WorldManager.Instance.NodeBaseColor;
        }
    }

    public void Update()
    {
        if ( closedTimer > 0.0f )
        {
            closedTimer -= Time.deltaTime;
            if ( closedTimer <= 0.0f )
            {
                SetClosed(false);
                closedTimer = 0.0f;
            }
        }
    }

    public void CloseForDuration(float duration)
    {
        SetClosed(true);
        closedTimer = duration;
    } 

    System.Collections.IEnumerator CR_Close(float duration)
    {
        SetClosed(true);
        yield return new WaitForSeconds(duration);
        SetClosed(false);
    }

    public void SetClosed(bool closed)
    {
        IsClosed = closed;

        if ( !IsClosed )
        {
            closedTimer = 0.0f;
            foreach ( var conn in brokenConnectionList )
            {
                conn.SetActive(false);
            }
            brokenConnectionList.Clear();
        }

        foreach ( var conn in connectionList )
        {
            conn.GetComponent<SpriteRenderer>().enabled = !IsClosed;            
            if ( IsClosed )
            {
                GameObject brokenConn = WorldManager.Instance.GetBrokenConnection();
                brokenConn.SetActive(true);
                brokenConn.transform.localPosition = conn.transform.localPosition;
                brokenConn.transform.localRotation = conn.transform.localRotation * Quaternion.Euler(0.0f, 0.0f, 90.0f);
                brokenConnectionList.Add(brokenConn);
            }
        }
    }

    public bool Match(GridNode2D nodeA, GridNode2D nodeB)
    {
        return this.nodeA == nodeA && this.nodeB == nodeB ||
            this.nodeA == nodeB && this.nodeB == nodeA;
    }
}
